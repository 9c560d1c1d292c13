/*
 * Keeps groups of linked EmLight objects under string keys and, acting as an observer, copies
 * whichever property an event names from the notifying light to every other light in its group.
 * Groups are built by the two AddAssociatedLights overloads. The light-and-copy overload joins an
 * existing group or makes one under a new GUID, and writes the key into AssociatedLightsIndex. The
 * key overload files a light under a key the caller supplies. OnNotify is the entry point for
 * changes. Every lookup scans the groups in order and stops at the first group that contains the
 * light.
 */
using UnityEngine;
using System.Collections.Generic;
using MinoLix.CPPOPERATIONLAYER;

namespace MinoLix.Game
{
    public class AssociatedLight : IObserver
    {
        /// <summary>
        /// Maps a group key to its member lights. A group can shrink to an empty list, because
        /// removal never deletes keys.
        /// </summary>
        private Dictionary<string, List<EmLight>> m_AssociatedLights = new Dictionary<string, List<EmLight>>();    //保存所有的相关灯光

        /// <summary>
        /// Returns the live dictionary, not a copy, so changes made by callers alter the groups
        /// directly.
        /// </summary>
        public Dictionary<string, List<EmLight>> AssociatedLights
        {
            get
            {
                return m_AssociatedLights;
            }
        }

        /// <summary>
        /// 增加设置灯光属性时的相关灯光
        /// </summary>
        /// <param name="hslight">主控灯光</param>
        /// <param name="hslightCopy">对象</param>
        public void AddAssociatedLights(EmLight hslight,EmLight hslightCopy)
        {
            string _strKey = "";
            // If the master light already belongs to a group, the copy is appended to that group
            // and takes its key. The master's own index is left as it is.
            if(IsAssociated(hslight,out _strKey))
            {
                m_AssociatedLights[_strKey].Add(hslightCopy);
                hslightCopy.AssociatedLightsIndex = _strKey;

            }
            else
            {
                // Otherwise a new two-member group is created. For example, linking A to B gives
                // one key mapping to [A, B]. A later link of A to C finds that group and makes it
                // [A, B, C].
                List<EmLight> AssociatedLightsList = new List<EmLight>();
                AssociatedLightsList.Add(hslight);
                AssociatedLightsList.Add(hslightCopy);
                // The same GUID text is used as the dictionary key and as both lights'
                // AssociatedLightsIndex, so later code can match a light back to its group.
                System.Guid guid = System.Guid.NewGuid();
                m_AssociatedLights.Add(guid.ToString(), AssociatedLightsList);
                hslight.AssociatedLightsIndex = guid.ToString();
                hslightCopy.AssociatedLightsIndex = guid.ToString();
            }

        }

        /// <summary>
        /// Adds a light under a caller-given key and does not touch the light's
        /// AssociatedLightsIndex. A null or empty key is ignored. The first light for a key creates
        /// the group, and a light already listed under that key is not added twice.
        /// </summary>
        public void AddAssociatedLights(EmLight hslight,string key)
        {
            if (!string.IsNullOrEmpty(key))
            {
                if (!m_AssociatedLights.ContainsKey(key))
                {
                    List<EmLight> AssociatedLightsList = new List<EmLight>();
                    AssociatedLightsList.Add(hslight);
                    m_AssociatedLights.Add(key, AssociatedLightsList);
                }
                else
                {
                    if (!m_AssociatedLights[key].Contains(hslight))
                    {
                        m_AssociatedLights[key].Add(hslight);
                    }
                   
                }
            }
        }
        /// <summary>
        /// 是否存在于相关灯光数组中
        /// </summary>
        public bool IsAssociated(EmLight hslight, out string key)
        {
            // The out key is set to empty up front, so it is always assigned even when no group
            // matches.
            key = "";
            // Returns the key of the first group in enumeration order whose list contains the
            // light.
            foreach (KeyValuePair<string, List<EmLight>> pair in m_AssociatedLights)
            {
                if (pair.Value.Contains(hslight))
                {
                    key = pair.Key;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 移除相关灯光
        /// </summary>
        public void RemoveAssociatedLights(EmLight hslight)
        {
            // Removes the light from every group that contains it. Only the list values change,
            // not the dictionary itself, so editing them during the foreach is allowed. Emptied
            // groups and the light's AssociatedLightsIndex are left in place.
            foreach(KeyValuePair<string, List<EmLight>> pair in m_AssociatedLights)
            {
                if(pair.Value.Contains(hslight))
                {
                    pair.Value.Remove(hslight);
                }
               
            }
        }

        /// <summary>
        /// 清空相关灯光
        /// </summary>
        public void ClearAssociatedLights()
        {
            // Drops every group at once. The lights' AssociatedLightsIndex values are not reset
            // here.
            m_AssociatedLights.Clear();
        }


        /// <summary>
        /// 更新相关联灯光
        /// </summary>
        private void UpdateAssociatedLight(EmLight light,ObservedEvent e)
        {
            string _strKey = "";

            if(IsAssociated(light,out _strKey))
            {
                for (int i = 0; i < m_AssociatedLights[_strKey].Count; i++)
                {
                    EmLight hslight = m_AssociatedLights[_strKey][i];
                    // Skips the source light itself, so only the other members receive its value.
                    if (hslight!= light)
                    {
                        //设置相关联灯光的色彩值
                        if (e is LightColor)
                        {
                            // GetColor's result is cast to Color before it is passed to SetColor.
                            Color lightColor = (Color)light.GetColor();
                            hslight.SetColor(lightColor);
                        }
                        //设置相关联灯光的亮度值
                        else if (e is LightIntensity)
                        {
                            float intensity = light.GetIntensity();
                            hslight.SetIntensity(intensity);
                        }
                        //设置相关联灯光的IES
                        else if (e is LightIES)
                        {
                            // The IES profile is copied only when the source is a spot light. For
                            // any other light type this event changes nothing.
                            LightType type = light.GetLightType();

                            if (type == LightType.Spot)
                            {
                                string ies = light.GetIES();
                                hslight.SetIES(ies);
                            }
                        }
                        //设置相关联灯光的范围
                        else if (e is LightRange)
                        {
                            float range = light.GetRange();
                            hslight.SetRange(range);
                        }
                        //设置相关联灯光的温度值
                        else if (e is LightTemperature)
                        {
                            // From here on most branches assign the matching property directly,
                            // instead of going through a getter and setter pair.
                            hslight.Temperature = light.Temperature;
                        }
                        //设置相关联灯光的阴影偏移
                        else if (e is LightShadowBias)
                        {
                            hslight.ShadowBias = light.ShadowBias;
                        }
                        //设置相关联灯光的cutoff
                        else if (e is LightCutoff)
                        {
                            hslight.Cutoff = light.Cutoff;
                        }
                        //设置相关联灯光的Subdivs
                        else if (e is LightSubdivs)
                        {
                            hslight.Subdivs = light.Subdivs;
                        }
                        //设置相关联灯光的单位
                        else if (e is LightUnits)
                        {
                            hslight.Units = light.Units;
                        }
                        //设置相关联灯光的颜色类型
                        else if (e is LightColorMode)
                        {
                            hslight.ColorMode = light.ColorMode;
                        }

                        //设置相关联灯光的投射阴影
                        else if (e is LightIsCastShadows)
                        {
                            hslight.IsCastShadows = light.IsCastShadows;
                        }

                        //设置相关联灯光的双面发光
                        else if (e is LightIsDoubleSided)
                        {
                            hslight.IsDoubleSided = light.IsDoubleSided;
                        }

                        //设置相关联灯光的不可见
                        else if (e is LightIsInvisible)
                        {
                            hslight.IsInvisible = light.IsInvisible;
                        }

                        //设置相关联灯光的当Skylight作为Portal
                        else if (e is LightIsSkylightPortal)
                        {
                            hslight.IsSkylightPortal = light.IsSkylightPortal;
                        }

                        //设置相关联灯光的No decay
                        else if (e is LightIsNoDecay)
                        {
                            hslight.IsNoDecay = light.IsNoDecay;
                        }

                        //设置相关联灯光的存储在两次反射光照贴图
                        else if (e is LightIsStoreWithIrradianceMap)
                        {
                            hslight.IsStoreWithIrradianceMap = light.IsStoreWithIrradianceMap;
                        }

                        //设置相关联灯光的渐变面发光
                        else if (e is LightIsAffectDiffuse)
                        {
                            hslight.IsAffectDiffuse = light.IsAffectDiffuse;
                        }

                        //设置相关联灯光的反射点发光
                        else if (e is LightIsAffectSpecular)
                        {
                            hslight.IsAffectSpecular = light.IsAffectSpecular;
                        }

                        //设置相关联灯光的反射面发光
                        else if (e is LightIsAffectReflections)
                        {
                            hslight.IsAffectReflections = light.IsAffectReflections;
                        }

                        //设置相关联灯光的100wcd亮度
                        else if (e is LightIntensityAt)
                        {
                            hslight.IntensityAt = light.IntensityAt;
                        }

                        //设置相关联灯光的发光长度
                        else if (e is LightEmitLength)
                        {
                            hslight.EmitLength = light.EmitLength;
                        }
                        //设置相关联灯光的发光宽度
                        else if (e is LightEmitWidth)
                        {
                            hslight.EmitWidth = light.EmitWidth;
                        }
                        //设置相关联灯光的发光半径
                        else if (e is LightEmitRadius)
                        {
                            hslight.EmitRadius = light.EmitRadius;
                        }
                        //设置相关联灯光的对比度
                        else if (e is LightContrast)
                        {
                            hslight.Contrast = light.Contrast;
                        }

                        //设置相关联灯光的面光源软阴影
                        else if (e is LightSoftenDiffuseEdge)
                        {
                            hslight.SoftenDiffuseEdge = light.SoftenDiffuseEdge;
                        }
                        //设置相关联灯光的软阴影
                        else if (e is LightShadowGenerator)
                        {
                            hslight.ShadowGenerator = light.ShadowGenerator;
                        }
                        //设置相关联灯光的VRAY软阴影参数
                        else if (e is LightVrayShadowsParams)
                        {
                            // One shadow-parameters event copies all eight VRay shadow fields
                            // together, so the members end up with the same complete shadow setup.
                            hslight.VrayShadows_TransparentShadows = light.VrayShadows_TransparentShadows;
                            hslight.VrayShadows_Bias = light.VrayShadows_Bias;
                            hslight.VrayShadows_AreaShadow = light.VrayShadows_AreaShadow;
                            hslight.VrayShadows_AreaShadowType = light.VrayShadows_AreaShadowType;
                            hslight.VrayShadows_USize = light.VrayShadows_USize;
                            hslight.VrayShadows_VSize = light.VrayShadows_VSize;
                            hslight.VrayShadows_WSize = light.VrayShadows_WSize;
                            hslight.VrayShadows_Subdivs = light.VrayShadows_Subdivs;

                        }
                        //设置相关联灯光的强度类型
                        else if (e is LightIntensityType)
                        {
                            hslight.IntensityType = light.IntensityType;
                        }

                        //设置相关联灯光的发光模式
                        else if (e is LightEmitLightType)
                        {
                            hslight.EmitLightType = light.EmitLightType;
                        }

                        //设置相关联灯光的是否开启纯环境光
                        else if (e is HSLightIsAmbientOnly)
                        {
                            // This event type carries an HS prefix, unlike the other
                            // Light-prefixed events, and the branch matches it by that exact name.
                            hslight.IsAmbientOnly = light.IsAmbientOnly;
                        }

                        //设置相关联灯光的不影响灯光列表
                        else if (e is LightExecludeNameList)
                        {
                            // The name list is assigned straight from the source's property value.
                            hslight.ExecludeNameList = light.ExecludeNameList;
                        }

                        //设置相关联灯光的索引数组
                        else if (e is LightExecludeIndexList)
                        {
                            // The index list is wrapped in a new List, so each target gets its own
                            // list instance rather than the one GetExcludeList returned.
                            hslight.SetExcludeList(new List<int>(light.GetExcludeList()));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only EmLight senders are handled. A null sender, or a sender of any other type, makes
        /// the `as` cast give null, and the event is ignored.
        /// </summary>
        public void OnNotify(object sender, ObservedEvent e)
        {
            EmLight light = sender as EmLight;

            if(light!=null)
            {
                UpdateAssociatedLight(light, e);
            }
        }
    }
}
