/*
 * Declares a small holder for a Unity light type and a set of event classes derived from
 * ObservedEvent, one per light property name. The event classes add no members of their own, so
 * each differs from its base only by its type.
 */
using UnityEngine;
namespace MinoLix.Game
{
    /// <summary>
    /// Carries only the Unity LightType, in a public field that callers can still change after
    /// construction.
    /// </summary>
    public class LightInfo
    {
        /// <summary>
        /// The Point default never survives construction, because the only constructor overwrites
        /// the field with its argument.
        /// </summary>
        public LightType m_eLigthType = LightType.Point;
        public LightInfo(LightType eType)
        {
            m_eLigthType = eType;
        }
    };

    /// <summary>
    /// Like every class below it, this declares no fields or methods, so instances are told apart
    /// only by their runtime type.
    /// </summary>
    public class LightIntensity : ObservedEvent
    {

    };

    public class LightWidth : ObservedEvent { };
    public class LightLength : ObservedEvent { };
    public class LightColor : ObservedEvent { };
    public class LightRange : ObservedEvent { };
    public class LightHeight : ObservedEvent { };
    public class LightAngle : ObservedEvent { };

    public class LightIES : ObservedEvent { };
    public class LightTemperature : ObservedEvent { };

    public class LightShadowBias : ObservedEvent { };
    public class LightCutoff : ObservedEvent { };
    public class LightSubdivs : ObservedEvent { };

    public class LightUnits : ObservedEvent { };
    public class LightColorMode : ObservedEvent { };
    public class LightIsCastShadows : ObservedEvent { };
    public class LightIsDoubleSided : ObservedEvent { };
    public class LightIsInvisible : ObservedEvent { };
    public class LightIsSkylightPortal : ObservedEvent { };
    public class LightIsNoDecay : ObservedEvent { };
    public class LightIsStoreWithIrradianceMap : ObservedEvent { };
    public class LightIsAffectDiffuse : ObservedEvent { };
    public class LightIsAffectSpecular : ObservedEvent { };
    public class LightIsAffectReflections : ObservedEvent { };
    public class LightIntensityAt : ObservedEvent { };

    public class LightEmitLength : ObservedEvent { };
    public class LightEmitWidth : ObservedEvent { };
    public class LightEmitRadius : ObservedEvent { };
    public class LightContrast : ObservedEvent { };
    public class LightSoftenDiffuseEdge : ObservedEvent { };

    public class LightShadowGenerator : ObservedEvent { };

    public class LightIntensityType : ObservedEvent { };

    public class LightEmitLightType : ObservedEvent { };

    public class HSLightIsAmbientOnly : ObservedEvent { };

    public class LightExecludeNameList : ObservedEvent { };

    public class LightExecludeIndexList : ObservedEvent { };

    public class LightVrayShadowsParams : ObservedEvent { };


}
