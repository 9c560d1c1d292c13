/*
 * Lazily supplies the default stair textures for several stair shapes and display states, each
 * through its own static read-only property. Each getter takes the same three steps: return the
 * cached Texture2D if one is held, otherwise read a resource path from the configuration under a
 * key spelled like the property's name, then load that path with Resources.Load and cache the
 * result. Each property keeps its own pair of static fields, a path string and a texture, and no
 * property reads another's fields. Nothing is loaded until a property is first read, so the
 * configuration manager must be able to answer at that moment.
 */
using UnityEngine;
using MinoLix.Manager.ConfigMgr;

namespace MinoLix.Game
{
    public static partial class DefaultProperty
    {
        //螺纹楼梯默认悬浮状态下的贴图
        public static Texture2D HOVER_STELESPISTAIR_TEXTURE
        {
            // Every caller receives the same cached Texture2D reference, so after the first
            // successful load a read costs only one null check.
            get
            {
                // Unity's overloaded == treats a destroyed texture as null, so if this texture is
                // destroyed elsewhere the getter loads it again instead of handing back the
                // destroyed object.
                if (s_HoverSteleSpiStairTex != null) return s_HoverSteleSpiStairTex;
                // The config lookup runs only while the path is null or empty. If the path field
                // already holds a value, that value is used as it is and the configured one is
                // never read.
                if (string.IsNullOrEmpty(s_strHoverSteleSpiStairTex))
                {
                    //使用默认的贴图
                    s_strHoverSteleSpiStairTex = ConfigFileMgr.Instance().GetValue("DefaultProperty",
                        "DefaultProperty", "HOVER_STELESPISTAIR_TEXTURE");
                }

                // If the config returns null or empty, no load is attempted and the getter returns
                // null. Because the path field is still empty, the config is asked again on the
                // next read.
                if (!string.IsNullOrEmpty(s_strHoverSteleSpiStairTex))
                {
                    //加载贴图
                    s_HoverSteleSpiStairTex = Resources.Load<Texture2D>(s_strHoverSteleSpiStairTex);
                }

                // Trace: on the first read the path is found and the asset is found, so the
                // texture is cached and returned. If the path is found but no asset is there, null
                // is returned and the path is kept, so the next read skips the config but calls
                // Resources.Load again.
                return s_HoverSteleSpiStairTex;
            }
        }
        //螺纹楼梯默认错误状态下的贴图
        public static Texture2D ERROR_STELESPISTAIR_TEXTURE
        {
            // Uses the same lazy steps as the hover texture, with its own path and texture fields
            // and the config key ERROR_STELESPISTAIR_TEXTURE.
            get
            {
                // A non-null cache returns before the config lookup. After one successful load,
                // changing the configured value has no effect on this property for the rest of the
                // run.
                if (s_ErroSteleSpiStairTex != null) return s_ErroSteleSpiStairTex;
                if (string.IsNullOrEmpty(s_strErrorSteleSpiStairTex))
                {
                    //使用默认的贴图
                    s_strErrorSteleSpiStairTex = ConfigFileMgr.Instance().GetValue("DefaultProperty",
                        "DefaultProperty", "ERROR_STELESPISTAIR_TEXTURE");
                }

                if (!string.IsNullOrEmpty(s_strErrorSteleSpiStairTex))
                {
                    //加载贴图
                    s_ErroSteleSpiStairTex = Resources.Load<Texture2D>(s_strErrorSteleSpiStairTex);
                }

                return s_ErroSteleSpiStairTex;
            }
        }
        //螺纹楼梯默认虚化状态下的贴图
        public static Texture2D VIRTUAL_STELESPISTAIR_TEXTURE
        {
            // Reads and writes only its own two fields, so whatever this property loads, or fails
            // to load, leaves the other stair textures untouched.
            get
            {
                if (s_VirtualSteleSpiStairTex != null) return s_VirtualSteleSpiStairTex;
                if (string.IsNullOrEmpty(s_strVirtualSteleSpiStairTex))
                {
                    //使用默认的贴图
                    s_strVirtualSteleSpiStairTex = ConfigFileMgr.Instance().GetValue("DefaultProperty", 
                        "DefaultProperty", "VIRTUAL_STELESPISTAIR_TEXTURE");
                }

                // Resources.Load is a Unity API that may only be called on the main thread, so the
                // first read of this property, like any other, has to happen there.
                if (!string.IsNullOrEmpty(s_strVirtualSteleSpiStairTex))
                {
                    //加载贴图
                    s_VirtualSteleSpiStairTex = Resources.Load<Texture2D>(s_strVirtualSteleSpiStairTex);
                }

                return s_VirtualSteleSpiStairTex;
            }
        }

        //实体腔螺纹楼梯默认状态下的贴图
        public static Texture2D NORMAL_CAVITYSPISTAIR_TEXTURE
        {
            // The key passed to GetValue is a string literal that happens to match the property
            // name. Renaming the property does not change which config entry is read.
            get
            {
                if (s_NormaCavitySpiStairTex != null) return s_NormaCavitySpiStairTex;
                if (string.IsNullOrEmpty(s_strNormalCavitySpiStairTex))
                {
                    //使用默认的贴图
                    s_strNormalCavitySpiStairTex = ConfigFileMgr.Instance().GetValue("DefaultProperty",
                        "DefaultProperty", "NORMAL_CAVITYSPISTAIR_TEXTURE");
                }
                // Once the path is non-empty it stays set. Even if this load returns null, later
                // reads go straight to Resources.Load without consulting the config.
                if (!string.IsNullOrEmpty(s_strNormalCavitySpiStairTex))
                {
                    //加载贴图
                    s_NormaCavitySpiStairTex = Resources.Load<Texture2D>(s_strNormalCavitySpiStairTex);
                }

                return s_NormaCavitySpiStairTex;
            }
        }
        //实体腔螺纹楼梯默认悬浮状态下的贴图
        public static Texture2D HOVER_CAVITYSPISTAIR_TEXTURE
        {
            // Trace on the first read: the cache is null and the path is empty, the config returns
            // a path, the load succeeds and the texture is stored. On the second read the getter
            // returns at the cache check.
            get
            {
                if (s_HoverCavitySpiStairTex != null) return s_HoverCavitySpiStairTex;
                if (string.IsNullOrEmpty(s_strHoverCavitySpiStairTex))
                {
                    //使用默认的贴图
                    s_strHoverCavitySpiStairTex = ConfigFileMgr.Instance().GetValue("DefaultProperty",
                        "DefaultProperty", "HOVER_CAVITYSPISTAIR_TEXTURE");
                }

                // An empty path leaves the texture field null, and the caller gets null back. Any
                // code that uses this texture must handle that case.
                if (!string.IsNullOrEmpty(s_strHoverCavitySpiStairTex))
                {
                    //加载贴图
                    s_HoverCavitySpiStairTex = Resources.Load<Texture2D>(s_strHoverCavitySpiStairTex);
                }

                return s_HoverCavitySpiStairTex;
            }
        }
        //实体腔螺纹楼梯默认错误状态下的贴图
        public static Texture2D ERROR_CAVITYSPISTAIR_TEXTURE
        {
            // Follows the same lookup-then-load order. The config key ERROR_CAVITYSPISTAIR_TEXTURE
            // belongs to this property alone.
            get
            {
                if (s_ErroCavitySpiStairTex != null) return s_ErroCavitySpiStairTex;
                // A path placed in s_strErrorCavitySpiStairTex before the first read takes
                // precedence, because this branch only fills the field when it is null or empty.
                if (string.IsNullOrEmpty(s_strErrorCavitySpiStairTex))
                {
                    //使用默认的贴图
                    s_strErrorCavitySpiStairTex = ConfigFileMgr.Instance().GetValue("DefaultProperty",
                        "DefaultProperty", "ERROR_CAVITYSPISTAIR_TEXTURE");
                }

                if (!string.IsNullOrEmpty(s_strErrorCavitySpiStairTex))
                {
                    //加载贴图
                    s_ErroCavitySpiStairTex = Resources.Load<Texture2D>(s_strErrorCavitySpiStairTex);
                }

                return s_ErroCavitySpiStairTex;
            }
        }
        //实体腔螺纹楼梯默认虚化状态下的贴图
        public static Texture2D VIRTUAL_CAVITYSPISTAIR_TEXTURE
        {
            // Each read can run one config lookup and one Resources.Load at most. After both
            // succeed, later reads touch neither.
            get
            {
                if (s_VirtualCavitySpiStairTex != null) return s_VirtualCavitySpiStairTex;
                if (string.IsNullOrEmpty(s_strVirtualCavitySpiStairTex))
                {
                    //使用默认的贴图
                    s_strVirtualCavitySpiStairTex = ConfigFileMgr.Instance().GetValue("DefaultProperty",
                        "DefaultProperty", "VIRTUAL_CAVITYSPISTAIR_TEXTURE");
                }

                // Skipping the load on an empty path keeps Resources.Load from ever being called
                // with an empty string.
                if (!string.IsNullOrEmpty(s_strVirtualCavitySpiStairTex))
                {
                    //加载贴图
                    s_VirtualCavitySpiStairTex = Resources.Load<Texture2D>(s_strVirtualCavitySpiStairTex);
                }

                return s_VirtualCavitySpiStairTex;
            }
        }

        //L形楼梯默认状态下的贴图
        public static Texture2D NORMAL_LSTYLESTAIR_TEXTURE
        {
            // Same pattern for the normal state. The key is NORMAL_LSTYLESTAIR_TEXTURE, and the
            // result is stored in s_NormalLStyleStairTex.
            get
            {
                // Because the cached object is returned directly, every caller shares one
                // instance. Nothing here makes a separate copy per caller.
                if (s_NormalLStyleStairTex != null) return s_NormalLStyleStairTex;
                if (string.IsNullOrEmpty(s_strNormalLStyleStairTex))
                {
                    //使用默认的贴图
                    s_strNormalLStyleStairTex = ConfigFileMgr.Instance().GetValue("DefaultProperty",
                        "DefaultProperty", "NORMAL_LSTYLESTAIR_TEXTURE");
                }

                if (!string.IsNullOrEmpty(s_strNormalLStyleStairTex))
                {
                    //加载贴图
                    s_NormalLStyleStairTex = Resources.Load<Texture2D>(s_strNormalLStyleStairTex);
                }

                return s_NormalLStyleStairTex;
            }
        }
        //L形楼梯默认悬浮状态下的贴图
        public static Texture2D HOVER_LSTYLESTAIR_TEXTURE
        {
            // The getter has no setter counterpart. The only way the cached texture changes is
            // through this getter's own load, or through writes to its fields made elsewhere.
            get
            {
                if (s_HoverLStyleStairTex != null) return s_HoverLStyleStairTex;
                if (string.IsNullOrEmpty(s_strHoverLStyleStairTex))
                {
                    //使用默认的贴图
                    s_strHoverLStyleStairTex = ConfigFileMgr.Instance().GetValue("DefaultProperty", 
                        "DefaultProperty", "HOVER_LSTYLESTAIR_TEXTURE");
                }

                // A failed load leaves s_HoverLStyleStairTex null, so the cache check above does
                // not stop the next read from loading again.
                if (!string.IsNullOrEmpty(s_strHoverLStyleStairTex))
                {
                    //加载贴图
                    s_HoverLStyleStairTex = Resources.Load<Texture2D>(s_strHoverLStyleStairTex);
                }


                return s_HoverLStyleStairTex;
            }
        }
        //L形楼梯默认错误状态下的贴图
        public static Texture2D ERROR_LSTYLESTAIR_TEXTURE
        {
            // The error-state texture is resolved independently of the normal and hover ones. A
            // missing config entry here does not affect them.
            get
            {
                if (s_ErrorLStyleStairTex != null) return s_ErrorLStyleStairTex;
                if (string.IsNullOrEmpty(s_strErrorLStyleStairTex))
                {
                    //使用默认的贴图
                    s_strErrorLStyleStairTex = ConfigFileMgr.Instance().GetValue("DefaultProperty",
                        "DefaultProperty", "ERROR_LSTYLESTAIR_TEXTURE");
                }

                // The path read from the config is passed to Resources.Load unchanged. Any leading
                // or trailing characters in the configured value become part of the resource path.
                if (!string.IsNullOrEmpty(s_strErrorLStyleStairTex))
                {
                    //加载贴图
                    s_ErrorLStyleStairTex = Resources.Load<Texture2D>(s_strErrorLStyleStairTex);
                }

                return s_ErrorLStyleStairTex;
            }
        }
        //L形楼梯含第一平台默认状态下的贴图
        public static Texture2D NORMAL_LFIRST_TEXTURE
        {
            // Same lazy pattern. The key is NORMAL_LFIRST_TEXTURE, and the result is cached in
            // s_NormalLFirstTex.
            get
            {
                if (s_NormalLFirstTex != null) return s_NormalLFirstTex;
                // While the config keeps returning empty, this branch runs on every read, so the
                // config is queried repeatedly until a non-empty path is returned.
                if (string.IsNullOrEmpty(s_strNormalLFirstTex))
                {
                    //使用默认的贴图
                    s_strNormalLFirstTex = ConfigFileMgr.Instance().GetValue("DefaultProperty",
                        "DefaultProperty", "NORMAL_LFIRST_TEXTURE");
                }

                if (!string.IsNullOrEmpty(s_strNormalLFirstTex))
                {
                    //加载贴图
                    s_NormalLFirstTex = Resources.Load<Texture2D>(s_strNormalLFirstTex);
                }

                return s_NormalLFirstTex;
            }
        }
        //L形楼梯含第一平台默认悬浮状态下的贴图
        public static Texture2D HOVER_LFIRST_TEXTURE
        {
            // Reads of this property share no state with NORMAL_LFIRST_TEXTURE, even though both
            // are read from the same config section.
            get
            {
                if (s_HoverLFirstTex != null) return s_HoverLFirstTex;
                if (string.IsNullOrEmpty(s_strHoverLFirstTex))
                {
                    //使用默认的贴图
                    s_strHoverLFirstTex = ConfigFileMgr.Instance().GetValue("DefaultProperty",
                        "DefaultProperty", "HOVER_LFIRST_TEXTURE");
                }

                // Loading happens only after the path step, so the order of the two steps matters:
                // reversing them would pass an unread, possibly empty path to Resources.Load.
                if (!string.IsNullOrEmpty(s_strHoverLFirstTex))
                {
                    //加载贴图
                    s_HoverLFirstTex = Resources.Load<Texture2D>(s_strHoverLFirstTex);
                }

                return s_HoverLFirstTex;
            }
        }
        //L形楼梯含第一平台默认错误状态下的贴图
        public static Texture2D ERROR_LFIRST_TEXTURE
        {
            // The key is ERROR_LFIRST_TEXTURE. As with the others, a successful load is kept for
            // every later read.
            get
            {
                if (s_ErrorLFirstTex != null) return s_ErrorLFirstTex;
                if (string.IsNullOrEmpty(s_strErrorLFirstTex))
                {
                    //使用默认的贴图
                    s_strErrorLFirstTex = ConfigFileMgr.Instance().GetValue("DefaultProperty",
                        "DefaultProperty", "ERROR_LFIRST_TEXTURE");
                }

                if (!string.IsNullOrEmpty(s_strErrorLFirstTex))
                {
                    //加载贴图
                    s_ErrorLFirstTex = Resources.Load<Texture2D>(s_strErrorLFirstTex);
                }

                // The result may be null when the path is empty or the asset is missing. The two
                // cases are not told apart by the return value.
                return s_ErrorLFirstTex;
            }
        }
        //L形楼梯含第一平台默认虚化状态下的贴图
        public static Texture2D VIRTUAL_LFIRST_TEXTURE
        {
            // Same lookup-then-load steps. The key is VIRTUAL_LFIRST_TEXTURE, and the result is
            // stored in s_VirtualLFirstTex.
            get
            {
                // A destroyed texture compares equal to null here, so it triggers a reload from
                // the kept path rather than a fresh config lookup.
                if (s_VirtualLFirstTex != null) return s_VirtualLFirstTex;
                if (string.IsNullOrEmpty(s_strVirtualLFirstTex))
                {
                    //使用默认的贴图
                    s_strVirtualLFirstTex = ConfigFileMgr.Instance().GetValue("DefaultProperty",
                        "DefaultProperty", "VIRTUAL_LFIRST_TEXTURE");
                }

                if (!string.IsNullOrEmpty(s_strVirtualLFirstTex))
                {
                    //加载贴图
                    s_VirtualLFirstTex = Resources.Load<Texture2D>(s_strVirtualLFirstTex);
                }

                return s_VirtualLFirstTex;
            }
        }
        //L形楼梯含第二平台默认状态下的贴图
        public static Texture2D NORMAL_LSECOND_TEXTURE
        {
            // Same pattern. The key is NORMAL_LSECOND_TEXTURE, and the result is cached in
            // s_NormalLSecondTex.
            get
            {
                if (s_NormalLSecondTex != null) return s_NormalLSecondTex;
                if (string.IsNullOrEmpty(s_strNormalLSecondTex))
                {
                    //使用默认的贴图
                    s_strNormalLSecondTex = ConfigFileMgr.Instance().GetValue("DefaultProperty",
                        "DefaultProperty", "NORMAL_LSECOND_TEXTURE");
                }

                // The path field is checked again after the config step because GetValue may have
                // left it empty. That second check is what prevents an empty-path load.
                if (!string.IsNullOrEmpty(s_strNormalLSecondTex))
                {
                    //加载贴图
                    s_NormalLSecondTex = Resources.Load<Texture2D>(s_strNormalLSecondTex);
                }

                return s_NormalLSecondTex;
            }
        }
        //L形楼梯含第二平台默认悬浮状态下的贴图
        public static Texture2D HOVER_LSECOND_TEXTURE
        {
            // The key is HOVER_LSECOND_TEXTURE. The path and texture are kept in
            // s_strHoverLSecondTex and s_HoverLSecondTex.
            get
            {
                if (s_HoverLSecondTex != null) return s_HoverLSecondTex;
                if (string.IsNullOrEmpty(s_strHoverLSecondTex))
                {
                    //使用默认的贴图
                    s_strHoverLSecondTex = ConfigFileMgr.Instance().GetValue("DefaultProperty",
                        "DefaultProperty", "HOVER_LSECOND_TEXTURE");
                }

                if (!string.IsNullOrEmpty(s_strHoverLSecondTex))
                {
                    //加载贴图
                    s_HoverLSecondTex = Resources.Load<Texture2D>(s_strHoverLSecondTex);
                }

                // Returns the value just loaded, or null, so the caller sees the outcome of this
                // read's load attempt directly.
                return s_HoverLSecondTex;
            }
        }
        //L形楼梯含第二平台默认错误状态下的贴图
        public static Texture2D ERROR_LSECOND_TEXTURE
        {
            // Same pattern for the error state. The key is ERROR_LSECOND_TEXTURE, and the result
            // goes into s_ErrorLSecondTex.
            get
            {
                if (s_ErrorLSecondTex != null) return s_ErrorLSecondTex;
                if (string.IsNullOrEmpty(s_strErrorLSecondTex))
                {
                    //使用默认的贴图
                    s_strErrorLSecondTex = ConfigFileMgr.Instance().GetValue("DefaultProperty",
                        "DefaultProperty", "ERROR_LSECOND_TEXTURE");
                }

                if (!string.IsNullOrEmpty(s_strErrorLSecondTex))
                {
                    //加载贴图
                    s_ErrorLSecondTex = Resources.Load<Texture2D>(s_strErrorLSecondTex);
                }

                return s_ErrorLSecondTex;
            }
        }
        //L形楼梯含第二平台默认虚化状态下的贴图
        public static Texture2D VIRTUAL_LSECOND_TEXTURE
        {
            // The key is VIRTUAL_LSECOND_TEXTURE. The first read pays for the config lookup and
            // the resource load, and later reads do not.
            get
            {
                if (s_VirtualLSecondTex != null) return s_VirtualLSecondTex;
                if (string.IsNullOrEmpty(s_strVirtualLSecondTex))
                {
                    //使用默认的贴图
                    s_strVirtualLSecondTex = ConfigFileMgr.Instance().GetValue("DefaultProperty",
                        "DefaultProperty", "VIRTUAL_LSECOND_TEXTURE");
                }

                // A non-empty path that names no Texture2D asset yields null from Resources.Load,
                // and the getter returns that null.
                if (!string.IsNullOrEmpty(s_strVirtualLSecondTex))
                {
                    //加载贴图
                    s_VirtualLSecondTex = Resources.Load<Texture2D>(s_strVirtualLSecondTex);
                }

                return s_VirtualLSecondTex;
            }
        }
        //L形楼梯含第三平台默认状态下的贴图
        public static Texture2D NORMAL_LTHIRD_TEXTURE
        {
            // Same pattern. The key is NORMAL_LTHIRD_TEXTURE, and the result is cached in
            // s_NormalLThirdTex.
            get
            {
                if (s_NormalLThirdTex != null) return s_NormalLThirdTex;
                if (string.IsNullOrEmpty(s_strNormalLThirdTex))
                {
                    //使用默认的贴图
                    s_strNormalLThirdTex = ConfigFileMgr.Instance().GetValue("DefaultProperty",
                        "DefaultProperty", "NORMAL_LTHIRD_TEXTURE");
                }

                if (!string.IsNullOrEmpty(s_strNormalLThirdTex))
                {
                    //加载贴图
                    s_NormalLThirdTex = Resources.Load<Texture2D>(s_strNormalLThirdTex);
                }

                return s_NormalLThirdTex;
            }
        }
        //L形楼梯含第三平台默认悬浮状态下的贴图
        public static Texture2D HOVER_LTHIRD_TEXTURE
        {
            // The key is HOVER_LTHIRD_TEXTURE. Its fields are separate from every other hover
            // property's fields.
            get
            {
                if (s_HoverLThirdTex != null) return s_HoverLThirdTex;
                if (string.IsNullOrEmpty(s_strHoverLThirdTex))
                {
                    //使用默认的贴图
                    s_strHoverLThirdTex = ConfigFileMgr.Instance().GetValue("DefaultProperty",
                        "DefaultProperty", "HOVER_LTHIRD_TEXTURE");
                }

                if (!string.IsNullOrEmpty(s_strHoverLThirdTex))
                {
                    //加载贴图
                    s_HoverLThirdTex = Resources.Load<Texture2D>(s_strHoverLThirdTex);
                }

                return s_HoverLThirdTex;
            }
        }
        //L形楼梯含第三平台默认错误状态下的贴图
        public static Texture2D ERROR_LTHIRD_TEXTURE
        {
            // The key is ERROR_LTHIRD_TEXTURE. A successful load is returned unchanged on every
            // later read.
            get
            {
                if (s_ErrorLThirdTex != null) return s_ErrorLThirdTex;
                if (string.IsNullOrEmpty(s_strErrorLThirdTex))
                {
                    //使用默认的贴图
                    s_strErrorLThirdTex = ConfigFileMgr.Instance().GetValue("DefaultProperty",
                        "DefaultProperty", "ERROR_LTHIRD_TEXTURE");
                }

                if (!string.IsNullOrEmpty(s_strErrorLThirdTex))
                {
                    //加载贴图
                    s_ErrorLThirdTex = Resources.Load<Texture2D>(s_strErrorLThirdTex);
                }

                return s_ErrorLThirdTex;
            }
        }
        //L形楼梯含第三平台默认虚化状态下的贴图
        public static Texture2D VIRTUAL_LTHIRD_TEXTURE
        {
            // The key is VIRTUAL_LTHIRD_TEXTURE. An empty configured value leaves this property
            // returning null on every read.
            get
            {
                if (s_VirtualLThirdTex != null) return s_VirtualLThirdTex;
                if (string.IsNullOrEmpty(s_strVirtualLThirdTex))
                {
                    //使用默认的贴图
                    s_strVirtualLThirdTex = ConfigFileMgr.Instance().GetValue("DefaultProperty",
                        "DefaultProperty", "VIRTUAL_LTHIRD_TEXTURE");
                }

                if (!string.IsNullOrEmpty(s_strVirtualLThirdTex))
                {
                    //加载贴图
                    s_VirtualLThirdTex = Resources.Load<Texture2D>(s_strVirtualLThirdTex);
                }

                return s_VirtualLThirdTex;
            }
        }

        //U形楼梯默认状态下的贴图
        public static Texture2D NORMAL_USTYLESTAIR_TEXTURE
        {
            // Same pattern for U-shaped stairs. The key is NORMAL_USTYLESTAIR_TEXTURE, and the
            // result is cached in s_NormalUStyleStairTex.
            get
            {
                if (s_NormalUStyleStairTex != null) return s_NormalUStyleStairTex;
                if (string.IsNullOrEmpty(s_strNormalUStyleStairTex))
                {
                    //使用默认的贴图
                    s_strNormalUStyleStairTex = ConfigFileMgr.Instance().GetValue("DefaultProperty",
                        "DefaultProperty", "NORMAL_USTYLESTAIR_TEXTURE");
                }

                // Only a non-empty path reaches Resources.Load, so the texture field is written
                // only after a real load attempt.
                if (!string.IsNullOrEmpty(s_strNormalUStyleStairTex))
                {
                    //加载贴图
                    s_NormalUStyleStairTex = Resources.Load<Texture2D>(s_strNormalUStyleStairTex);
                }

                return s_NormalUStyleStairTex;
            }
        }
        //U形楼梯默认悬浮状态下的贴图
        public static Texture2D HOVER_USTYLESTAIR_TEXTURE
        {
            // The key is HOVER_USTYLESTAIR_TEXTURE, with its own pair of fields.
            get
            {
                if (s_HoverUStyleStairTex != null) return s_HoverUStyleStairTex;
                if (string.IsNullOrEmpty(s_strHoverUStyleStairTex))
                {
                    //使用默认的贴图
                    s_strHoverUStyleStairTex = ConfigFileMgr.Instance().GetValue("DefaultProperty",
                        "DefaultProperty", "HOVER_USTYLESTAIR_TEXTURE");
                }

                if (!string.IsNullOrEmpty(s_strHoverUStyleStairTex))
                {
                    //加载贴图
                    s_HoverUStyleStairTex = Resources.Load<Texture2D>(s_strHoverUStyleStairTex);
                }

                return s_HoverUStyleStairTex;
            }
        }
        //U形楼梯默认错误状态下的贴图
        public static Texture2D ERROR_USTYLESTAIR_TEXTURE
        {
            // The key is ERROR_USTYLESTAIR_TEXTURE. Once loaded, it is served from
            // s_ErrorUStyleStairTex without touching the config again.
            get
            {
                if (s_ErrorUStyleStairTex != null) return s_ErrorUStyleStairTex;
                if (string.IsNullOrEmpty(s_strErrorUStyleStairTex))
                {
                    //使用默认的贴图
                    s_strErrorUStyleStairTex = ConfigFileMgr.Instance().GetValue("DefaultProperty",
                        "DefaultProperty", "ERROR_USTYLESTAIR_TEXTURE");
                }

                if (!string.IsNullOrEmpty(s_strErrorUStyleStairTex))
                {
                    //加载贴图
                    s_ErrorUStyleStairTex = Resources.Load<Texture2D>(s_strErrorUStyleStairTex);
                }

                return s_ErrorUStyleStairTex;
            }
        }
        //U形楼梯含第一平台默认状态下的贴图
        public static Texture2D NORMAL_UFIRST_TEXTURE
        {
            // Same pattern. The key is NORMAL_UFIRST_TEXTURE, and the result is cached in
            // s_NormalUFirstTex.
            get
            {
                if (s_NormalUFirstTex != null) return s_NormalUFirstTex;
                // The config is read with the property's own key, and only while the path field is
                // null or empty.
                if (string.IsNullOrEmpty(s_strNormalUFirstTex))
                {
                    //使用默认的贴图
                    s_strNormalUFirstTex = ConfigFileMgr.Instance().GetValue("DefaultProperty",
                        "DefaultProperty", "NORMAL_UFIRST_TEXTURE");
                }

                if (!string.IsNullOrEmpty(s_strNormalUFirstTex))
                {
                    //加载贴图
                    s_NormalUFirstTex = Resources.Load<Texture2D>(s_strNormalUFirstTex);
                }

                return s_NormalUFirstTex;
            }
        }
        //U形楼梯含第一平台默认悬浮状态下的贴图
        public static Texture2D HOVER_UFIRST_TEXTURE
        {
            // The key is HOVER_UFIRST_TEXTURE. The first read sets both the path and the texture
            // fields.
            get
            {
                if (s_HoverUFirstTex != null) return s_HoverUFirstTex;
                if (string.IsNullOrEmpty(s_strHoverUFirstTex))
                {
                    //使用默认的贴图
                    s_strHoverUFirstTex = ConfigFileMgr.Instance().GetValue("DefaultProperty",
                        "DefaultProperty", "HOVER_UFIRST_TEXTURE");
                }

                if (!string.IsNullOrEmpty(s_strHoverUFirstTex))
                {
                    //加载贴图
                    s_HoverUFirstTex = Resources.Load<Texture2D>(s_strHoverUFirstTex);
                }

                return s_HoverUFirstTex;
            }
        }
        //U形楼梯含第一平台默认错误状态下的贴图
        public static Texture2D ERROR_UFIRST_TEXTURE
        {
            // The key is ERROR_UFIRST_TEXTURE. A null return means either the path or the asset
            // was not found.
            get
            {
                if (s_ErrorUFirstTex != null) return s_ErrorUFirstTex;
                if (string.IsNullOrEmpty(s_strErrorUFirstTex))
                {
                    //使用默认的贴图
                    s_strErrorUFirstTex = ConfigFileMgr.Instance().GetValue("DefaultProperty",
                        "DefaultProperty", "ERROR_UFIRST_TEXTURE");
                }

                if (!string.IsNullOrEmpty(s_strErrorUFirstTex))
                {
                    //加载贴图
                    s_ErrorUFirstTex = Resources.Load<Texture2D>(s_strErrorUFirstTex);
                }

                return s_ErrorUFirstTex;
            }
        }
        //U形楼梯含第一平台默认虚化状态下的贴图
        public static Texture2D VIRTUAL_UFIRST_TEXTURE
        {
            // The key is VIRTUAL_UFIRST_TEXTURE. The result is stored in s_VirtualUFirstTex and
            // shared by all callers.
            get
            {
                if (s_VirtualUFirstTex != null) return s_VirtualUFirstTex;
                if (string.IsNullOrEmpty(s_strVirtualUFirstTex))
                {
                    //使用默认的贴图
                    s_strVirtualUFirstTex = ConfigFileMgr.Instance().GetValue("DefaultProperty",
                        "DefaultProperty", "VIRTUAL_UFIRST_TEXTURE");
                }

                if (!string.IsNullOrEmpty(s_strVirtualUFirstTex))
                {
                    //加载贴图
                    s_VirtualUFirstTex = Resources.Load<Texture2D>(s_strVirtualUFirstTex);
                }

                return s_VirtualUFirstTex;
            }
        }
        //U形楼梯含第二平台默认状态下的贴图
        public static Texture2D NORMAL_USECOND_TEXTURE
        {
            // Same pattern. The key is NORMAL_USECOND_TEXTURE, and the result is cached in
            // s_NormalUSecondTex.
            get
            {
                if (s_NormalUSecondTex != null) return s_NormalUSecondTex;
                if (string.IsNullOrEmpty(s_strNormalUSecondTex))
                {
                    //使用默认的贴图
                    s_strNormalUSecondTex = ConfigFileMgr.Instance().GetValue("DefaultProperty",
                        "DefaultProperty", "NORMAL_USECOND_TEXTURE");
                }

                if (!string.IsNullOrEmpty(s_strNormalUSecondTex))
                {
                    //加载贴图
                    s_NormalUSecondTex = Resources.Load<Texture2D>(s_strNormalUSecondTex);
                }

                return s_NormalUSecondTex;
            }
        }
        //U形楼梯含第二平台默认悬浮状态下的贴图
        public static Texture2D HOVER_USECOND_TEXTURE
        {
            // The key is HOVER_USECOND_TEXTURE. A failed load is retried on each read, using the
            // path already kept.
            get
            {
                if (s_HoverUSecondTex != null) return s_HoverUSecondTex;
                if (string.IsNullOrEmpty(s_strHoverUSecondTex))
                {
                    //使用默认的贴图
                    s_strHoverUSecondTex = ConfigFileMgr.Instance().GetValue("DefaultProperty",
                        "DefaultProperty", "HOVER_USECOND_TEXTURE");
                }

                if (!string.IsNullOrEmpty(s_strHoverUSecondTex))
                {
                    //加载贴图
                    s_HoverUSecondTex = Resources.Load<Texture2D>(s_strHoverUSecondTex);
                }

                return s_HoverUSecondTex;
            }
        }
        //U形楼梯含第二平台默认错误状态下的贴图
        public static Texture2D ERROR_USECOND_TEXTURE
        {
            // The key is ERROR_USECOND_TEXTURE, with its own path and texture fields.
            get
            {
                if (s_ErrorUSecondTex != null) return s_ErrorUSecondTex;
                if (string.IsNullOrEmpty(s_strErrorUSecondTex))
                {
                    //使用默认的贴图
                    s_strErrorUSecondTex = ConfigFileMgr.Instance().GetValue("DefaultProperty",
                        "DefaultProperty", "ERROR_USECOND_TEXTURE");
                }

                if (!string.IsNullOrEmpty(s_strErrorUSecondTex))
                {
                    //加载贴图
                    s_ErrorUSecondTex = Resources.Load<Texture2D>(s_strErrorUSecondTex);
                }

                return s_ErrorUSecondTex;
            }
        }
        //U形楼梯含第二平台默认虚化状态下的贴图
        public static Texture2D VIRTUAL_USECOND_TEXTURE
        {
            // The key is VIRTUAL_USECOND_TEXTURE. The config is consulted only until it returns a
            // non-empty path.
            get
            {
                if (s_VirtualUSecondTex != null) return s_VirtualUSecondTex;
                if (string.IsNullOrEmpty(s_strVirtualUSecondTex))
                {
                    //使用默认的贴图
                    s_strVirtualUSecondTex = ConfigFileMgr.Instance().GetValue("DefaultProperty",
                        "DefaultProperty", "VIRTUAL_USECOND_TEXTURE");
                }

                if (!string.IsNullOrEmpty(s_strVirtualUSecondTex))
                {
                    //加载贴图
                    s_VirtualUSecondTex = Resources.Load<Texture2D>(s_strVirtualUSecondTex);
                }

                return s_VirtualUSecondTex;
            }
        }
        //U形楼梯含第三平台默认状态下的贴图
        public static Texture2D NORMAL_UTHIRD_TEXTURE
        {
            // Same pattern. The key is NORMAL_UTHIRD_TEXTURE, and the result is cached in
            // s_NormalUThirdTex.
            get
            {
                if (s_NormalUThirdTex != null) return s_NormalUThirdTex;
                if (string.IsNullOrEmpty(s_strNormalUThirdTex))
                {
                    //使用默认的贴图
                    s_strNormalUThirdTex = ConfigFileMgr.Instance().GetValue("DefaultProperty",
                        "DefaultProperty", "NORMAL_UTHIRD_TEXTURE");
                }

                if (!string.IsNullOrEmpty(s_strNormalUThirdTex))
                {
                    //加载贴图
                    s_NormalUThirdTex = Resources.Load<Texture2D>(s_strNormalUThirdTex);
                }

                return s_NormalUThirdTex;
            }
        }
        //U形楼梯含第三平台默认悬浮状态下的贴图
        public static Texture2D HOVER_UTHIRD_TEXTURE
        {
            // The key is HOVER_UTHIRD_TEXTURE. A successful load is kept for the rest of the run
            // unless the texture is destroyed.
            get
            {
                if (s_HoverUThirdTex != null) return s_HoverUThirdTex;
                if (string.IsNullOrEmpty(s_strHoverUThirdTex))
                {
                    //使用默认的贴图
                    s_strHoverUThirdTex = ConfigFileMgr.Instance().GetValue("DefaultProperty",
                        "DefaultProperty", "HOVER_UTHIRD_TEXTURE");
                }

                if (!string.IsNullOrEmpty(s_strHoverUThirdTex))
                {
                    //加载贴图
                    s_HoverUThirdTex = Resources.Load<Texture2D>(s_strHoverUThirdTex);
                }

                return s_HoverUThirdTex;
            }
        }
        //U形楼梯含第三平台默认错误状态下的贴图
        public static Texture2D ERROR_UTHIRD_TEXTURE
        {
            // The key is ERROR_UTHIRD_TEXTURE, following the same cache, config and load order as
            // every property above.
            get
            {
                if (s_ErrorUThirdTex != null) return s_ErrorUThirdTex;
                if (string.IsNullOrEmpty(s_strErrorUThirdTex))
                {
                    //使用默认的贴图
                    s_strErrorUThirdTex = ConfigFileMgr.Instance().GetValue("DefaultProperty",
                        "DefaultProperty", "ERROR_UTHIRD_TEXTURE");
                }

                if (!string.IsNullOrEmpty(s_strErrorUThirdTex))
                {
                    //加载贴图
                    s_ErrorUThirdTex = Resources.Load<Texture2D>(s_strErrorUThirdTex);
                }

                // Returns the cached texture, or null when no path was configured or no asset was
                // found at that path.
                return s_ErrorUThirdTex;
            }
        }

    }
}
