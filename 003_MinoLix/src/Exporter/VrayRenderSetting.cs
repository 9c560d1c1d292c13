/*
 * Holds one shared set of V-Ray render parameters as private fields, exposed through pass-through
 * properties; on/off flags are stored as bytes 1 and 0 and exposed as bool. Two output resolution
 * pairs are kept. CameraType decides which one PixelsWidth and PixelsHeight read and write:
 * TopView uses the Pano pair, and every other value uses the Hormal pair. HighVrayRenderSetting
 * and LowVrayRenderSetting overwrite every parameter with a preset and set only the resolution
 * pair for the current camera type. The field initializers match the High preset, except the
 * resolutions, which match the Low preset.
 */
using MinoLix.Core;

namespace MinoLix.Exporter
{
    public class VrayRenderSetting : TSingleton<VrayRenderSetting>
    {
        /// <summary>
        /// 全景的图像宽度和高度是宽度是高度2倍
        ///  平面图为 3000  ： 1500
        /// 室内图为1920 :
        /// </summary>
        public ECameraType CameraType { get; set; }
        /// <summary>
        /// Reads and writes are routed by the current CameraType. With TopView, setting 6000 stores
        /// into m_Width_Pano. After CameraType switches to any other value, the getter returns
        /// m_Width_Hormal instead (800 by default), while the stored 6000 remains for the next
        /// TopView read.
        /// </summary>
        public int PixelsWidth
        {
            get
            {
                if (this.CameraType == ECameraType.TopView)
                {
                    return m_Width_Pano; 
                }
                return m_Width_Hormal;
            }
            set
            {
                if (this.CameraType == ECameraType.TopView)
                {
                    m_Width_Pano = value;
                }
                else
                {
                    m_Width_Hormal = value; 
                }
            }
        }
        /// <summary>
        /// Height follows the same routing as PixelsWidth, so width and height always come from the
        /// same pair.
        /// </summary>
        public int PixelsHeight
        {
            get
            {
                if (this.CameraType == ECameraType.TopView)
                {
                    return m_Height_Pano;
                }
                return m_Height_Hormal;
            }
            set
            {
                if (this.CameraType == ECameraType.TopView)
                {
                    m_Height_Pano = value;
                }
                else
                {
                    m_Height_Hormal = value; 
                }
            }
        }
        #region -------私有模式-----

        /// <summary>
        /// These initial values equal what HighVrayRenderSetting assigns, so before any preset is
        /// called the parameters already match the high preset.
        /// </summary>
        private float m_ColorMapping_brightMult = 1.0f;
        private float m_ColorMapping_darkMult = 1.0f;
        private float m_ColorMapping_gamma = 1.0f;
        private int m_ColorMapping_type = 6;

        private float m_Dmc_earlyTermination_amount = 0.85f;
        private float m_Dmc_earlyTermination_threshold = 0.005f;
        private float m_Dmc_subdivs_mult = 1.0f;
        private int m_Dmc_earlyTermination_minSamples = 16;
        /// <summary>
        /// Flags are stored as bytes, 1 for on and 0 for off, and exposed as bool by the properties
        /// below.
        /// </summary>
        private byte m_Dmc_timeDependent = 1;

        private int m_Filter_kernel = 11;
        private byte m_Filter_on = 1;
        private float m_Filter_size = 4.0f;
        private float m_Filter_paramA = 0.25f;
        private float m_Filter_paramB = 0.333f;
        private float m_Filter_paramC = 0.0f;

        private float m_Gi_ao_amount = 0.2f;
        private byte m_Gi_ao_on = 1;
        private float m_Gi_ao_radius = 5.0f;
        private float m_Gi_ao_subdivs = 15;

        private int m_Gi_irradmap_interpSamples = 30;
        private int m_Gi_irradmap_preset = 3;//低分辨率渲染室内图的时候设置为1
        private int m_Gi_irradmap_subdivs = 50;
        private int m_Gi_irradmap_minRate = -3;//低分辨率渲染室内图的时候设置为-4
        private int m_Gi_irradmap_maxRate = -1;//低分辨率渲染室内图的时候设置默认值为-3

        private int m_ImageSampler_shadingRate = 1;
        private int m_ImageSampler_type = 1;

        private float m_Lightcache_sampleSize = 0.005f;//低分辨率渲染室内图的时候设置默认值为0.01
        private byte m_Lightcache_storeDirectLight = 1;
        private int m_Lightcache_subdivs = 1000;

        /// <summary>
        /// Used whenever CameraType is not TopView; the defaults of 800 by 600 equal the Low
        /// preset's values.
        /// </summary>
        private int m_Width_Hormal = 800;
        private int m_Height_Hormal = 600;

        /// <summary>
        /// TopView pair, with a default of 3000 by 1500, a 2:1 ratio; the High preset doubles both
        /// to 6000 by 3000 and keeps that ratio.
        /// </summary>
        private int m_Width_Pano = 3000;
        private int m_Height_Pano = 1500;

        #endregion

        #region ------访问参数------

        /// <summary>
        /// These properties pass values straight through with no range checks. The preset methods
        /// bypass them and write the fields directly.
        /// </summary>
        public float ColorMappingBrightMult
        {
            get { return m_ColorMapping_brightMult; }
            set { m_ColorMapping_brightMult = value; }
        }
        public float ColorMappingDarkMult
        {
            get { return m_ColorMapping_darkMult; }
            set { m_ColorMapping_darkMult = value; }
        }
        public float ColorMappingGamma
        {
            get { return m_ColorMapping_gamma; }
            set { m_ColorMapping_gamma = value; }
        }
        public int ColorMappingType
        {
            get { return m_ColorMapping_type; }
            set { m_ColorMapping_type = value; }
        }

        public float DmcEarlyTerminationAmount
        {
            get { return m_Dmc_earlyTermination_amount; }
            set { m_Dmc_earlyTermination_amount = value; }
        }

        public float DmcEarlyTerminationThreshold
        {
            get { return m_Dmc_earlyTermination_threshold; }
            set { m_Dmc_earlyTermination_threshold = value; }
        }

        public float DmcSubdivsMult
        {
            get { return m_Dmc_subdivs_mult; }
            set { m_Dmc_subdivs_mult = value; }
        }

        public int DmcMinSamples
        {
            get { return m_Dmc_earlyTermination_minSamples; }
            set { m_Dmc_earlyTermination_minSamples = value; }
        }


        /// <summary>
        /// The getter compares with 1, so only a stored 1 reads as true, and the setter only ever
        /// writes 1 or 0. FilterOn, GIAoOn and LightcacheStoreDirectLight work the same way.
        /// </summary>
        public bool DmcTimeDependent
        {
            get { return m_Dmc_timeDependent == 1; }
            set 
            {
                if (value)
                {
                    m_Dmc_timeDependent = 1; 
                }
                else
                {
                    m_Dmc_timeDependent = 0; 
                }
            }
        }

        public int FilterKernel
        {
            get { return m_Filter_kernel; }
            set { m_Filter_kernel = value; }
        }

        public bool FilterOn
        {
            get { return m_Filter_on == 1; }
            set 
            {
                if (value)
                {
                    m_Filter_on = 1; 
                }
                else
                {
                    m_Filter_on = 0; 
                }
            }
        }

        public float FilterSize
        {
            get { return m_Filter_size; }
            set { m_Filter_size = value; }
        }

        public float FilterParamA
        {
            get { return m_Filter_paramA; }
            set { m_Filter_paramA = value; }
        }

        public float FilterParamB
        {
            get { return m_Filter_paramB; }
            set { m_Filter_paramB = value; }
        }


        public float FilterParamC
        {
            get { return m_Filter_paramC; }
            set { m_Filter_paramC = value; }
        }


        public float GIAoAmount
        {
            get { return m_Gi_ao_amount; }
            set { m_Gi_ao_amount = value; }
        }

        public bool GIAoOn
        {
            get { return m_Gi_ao_on == 1; }
            set 
            {
                if (value)
                {
                    m_Gi_ao_on = 1; 
                }
                else
                {
                    m_Gi_ao_on = 0; 
                }
            }
        }

        public float GIAoRadius
        {
            get { return m_Gi_ao_radius; }
            set { m_Gi_ao_radius = value; }
        }

        public float GIAoSubdivs
        {
            get { return m_Gi_ao_subdivs; }
            set { m_Gi_ao_subdivs = value; }
        }

        public int IrradmapInterpSamples
        {
            get { return m_Gi_irradmap_interpSamples; }
            set { m_Gi_irradmap_interpSamples = value; }
        }

        public int IrradmapPreset
        {
            get { return m_Gi_irradmap_preset; }
            set { m_Gi_irradmap_preset = value; }
        }

        public int IrradmapMinRate
        {
            get { return m_Gi_irradmap_minRate; }
            set { m_Gi_irradmap_minRate = value; }
        }

        public int IrradmapMaxRate
        {
            get { return m_Gi_irradmap_maxRate; }
            set { m_Gi_irradmap_maxRate = value; }
        }

        public int IrradmapSubdivs
        {
            get { return m_Gi_irradmap_subdivs; }
            set { m_Gi_irradmap_subdivs = value; }
        }

        public int ImageSamplerShadingRate
        {
            get { return m_ImageSampler_shadingRate; }
            set { m_ImageSampler_shadingRate = value; }
        }

        public int ImageSamplerType
        {
            get { return m_ImageSampler_type; }
            set { m_ImageSampler_type = value; }
        }

        public float LightcacheSampleSize
        {
            get { return m_Lightcache_sampleSize; }
            set { m_Lightcache_sampleSize = value; }
        }

        public bool LightcacheStoreDirectLight
        {
            get { return m_Lightcache_storeDirectLight == 1; }
            set 
            {
                if (value)
                {
                    m_Lightcache_storeDirectLight = 1; 
                }
                else
                {
                    m_Lightcache_storeDirectLight = 0; 
                } 
            }
        }

        public int LightcacheSubdivs
        {
            get { return m_Lightcache_subdivs; }
            set { m_Lightcache_subdivs = value; }
        }
        #endregion
        /// <summary>
        /// Overwrites every parameter field, then writes the one resolution pair chosen by
        /// CameraType. The other pair keeps its previous value, so CameraType has to be set before
        /// this call for the intended pair to change.
        /// </summary>
        public void HighVrayRenderSetting()
        {
            //高分辨率渲染设置
            //颜色设置
            m_ColorMapping_brightMult = 1.0f;
            m_ColorMapping_darkMult = 1.0f;
            m_ColorMapping_gamma = 1.0f;
            m_ColorMapping_type = 6;
            //片渲染器设置
            m_Dmc_earlyTermination_amount = 0.85f;
            m_Dmc_earlyTermination_threshold = 0.005f;
            m_Dmc_subdivs_mult = 1.0f;
            m_Dmc_earlyTermination_minSamples = 16;
            m_Dmc_timeDependent = 1;
            //过滤器设置
            m_Filter_kernel = 11;
            m_Filter_on = 1;
            m_Filter_size = 4.0f;
            m_Filter_paramA = 0.25f;
            m_Filter_paramB = 0.333f;
            m_Filter_paramC = 0.0f;
            // 间接光设置
            m_Gi_ao_amount = 0.2f;
            m_Gi_ao_on = 1;
            m_Gi_ao_radius = 5.0f;
            m_Gi_ao_subdivs = 15;
            //辐射贴图设置
            m_Gi_irradmap_interpSamples = 30;
            m_Gi_irradmap_preset = 3;
            m_Gi_irradmap_subdivs = 50;
            m_Gi_irradmap_minRate = -3;
            m_Gi_irradmap_maxRate = -1;
            //图像采样器设置
            m_ImageSampler_shadingRate = 1;
            m_ImageSampler_type = 1;
            //lightCache 设置
            m_Lightcache_sampleSize = 0.005f;
            m_Lightcache_storeDirectLight = 1;
            m_Lightcache_subdivs = 1000;


            //输出四大图设置,如果摄像机的顶部的视图的时候为
            if (CameraType == ECameraType.TopView)
            {
                // These assignments go through PixelsWidth and PixelsHeight, which in this branch
                // store into the TopView pair.
                PixelsWidth = 6000;
                PixelsHeight = 3000;
            }
            else
            {
                PixelsWidth = 1920;
                PixelsHeight = 1080;
            }
        }

        /// <summary>
        /// Sets the same fields as the High preset, with these differences: DMC threshold 0.01 vs
        /// 0.005; filter params A and B 1.0 vs 0.25 and 0.333; irradiance map preset, min rate and
        /// max rate 1, -4, -3 vs 3, -3, -1; light cache sample size 0.01 vs 0.005; light cache
        /// subdivisions 100 vs 1000; and resolution.
        /// </summary>
        public void LowVrayRenderSetting()
        {
            //低分辨率渲染设置
            //颜色设置
            m_ColorMapping_brightMult = 1.0f;
            m_ColorMapping_darkMult = 1.0f;
            m_ColorMapping_gamma = 1.0f;
            m_ColorMapping_type = 6;
            //片渲染器设置
            m_Dmc_earlyTermination_amount = 0.85f;
            m_Dmc_earlyTermination_threshold = 0.01f;
            m_Dmc_subdivs_mult = 1.0f;
            m_Dmc_earlyTermination_minSamples = 16;
            m_Dmc_timeDependent = 1;
            //过滤器设置
            m_Filter_kernel = 11;
            m_Filter_on = 1;
            m_Filter_size = 4.0f;
            m_Filter_paramA = 1.0f;//就是采样为1
            m_Filter_paramB = 1.0f;//就是采样为1
            m_Filter_paramC = 0.0f;
            // 间接光设置
            m_Gi_ao_amount = 0.2f;
            m_Gi_ao_on = 1;
            m_Gi_ao_radius = 5.0f;
            m_Gi_ao_subdivs = 15;
            //辐射贴图设置
            m_Gi_irradmap_interpSamples = 30;
            m_Gi_irradmap_preset = 1;//低分辨率渲染室内图的时候设置为1
            m_Gi_irradmap_subdivs = 50;
            m_Gi_irradmap_minRate = -4;//低分辨率渲染室内图的时候设置为-4
            m_Gi_irradmap_maxRate = -3;//低分辨率渲染室内图的时候设置默认值为-3
            //图像采样器设置
            m_ImageSampler_shadingRate = 1;
            m_ImageSampler_type = 1;
            //lightCache 设置
            m_Lightcache_sampleSize = 0.01f;//低分辨率渲染室内图的时候设置默认值为0.01
            m_Lightcache_storeDirectLight = 1;
            m_Lightcache_subdivs = 100;
            //输出四大图设置,如果摄像机的顶部的视图的时候为
            if (CameraType == ECameraType.TopView)
            {
                // TopView gets 3000 by 1500, half the High preset's 6000 by 3000 per side; other
                // views get 800 by 600 instead of 1920 by 1080.
                PixelsWidth = 3000;
                PixelsHeight = 1500;
            }
            else
            {
                PixelsWidth = 800;
                PixelsHeight = 600;
            }
        }
    };
}
