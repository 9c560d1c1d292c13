/*
 * Wraps the parameters of several shape builders (a polygon given a height, cones, cylinders,
 * spheres, and straight, spiral, curved, L- and U-shaped stairs) in per-class AttributeData
 * structs. The field order and types of each struct set the layout the marshaler produces.
 * ApplyData hands the struct, with a model pointer and a brush pointer, to the base Builder's
 * three-argument ApplyData. InitData fills the struct back from a model pointer through the base
 * InitData. Where present, the SetX methods write single fields, and RegisterCached rebuilds
 * cachedDatas with one getter/setter/equality entry per field, in struct order. Only the polygonal
 * builder frees unmanaged memory: it copies its vertex list out for each apply and frees that
 * block straight after.
 */
namespace alteNex.selroRex {
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using PritaDex.Utility;
using static PritaDex.Utility.StaticFuncs;

/// <summary>
/// Vertices and Height are public fields of a Serializable class, so they are the state kept with
/// the object. The marshaled struct is rebuilt from them on every apply rather than stored.
/// </summary>
[Serializable]
public class PolygonalVolumeBuilder : Builder {
	/// <summary>
	/// The marshaled form of the polygon. Polygon points at Count consecutive Vector3 values, and
	/// Height follows in the struct. Count is a uint, so the list size is cast on the way out and
	/// cast back to int when read in.
	/// </summary>
	public struct AttributeData {
		public IntPtr Polygon;
		public uint Count;
		public float Height;
	}
	/// <summary>
	/// This managed list is the live outline. ApplyData only reads it, while InitData and the cache
	/// setter replace the whole list instead of editing it in place.
	/// </summary>
	public List<Vector3> Vertices = new List<Vector3>();
	/// <summary>
	/// Keeps 1.0 until InitData or a cache setter overwrites it.
	/// </summary>
	public float Height = 1.0f;

	public PolygonalVolumeBuilder() : base(BuilderType.PolygonalVolume) {}
	/// <summary>
	/// Builds the struct fresh on each call, so Polygon and Count always match the list at that
	/// moment. For example, three vertices give Count 3 and a block holding three Vector3 values.
	/// </summary>
	public override bool ApplyData(IntPtr modelData, IntPtr brushData) {
		AttributeData data = new AttributeData();
		data.Height = Height;
		data.Count = (uint)Vertices.Count;
		// data.Polygon is passed by ref so the helper can store the new pointer straight into the
		// struct field that the base call will read.
		InitIntPtrFromStructArray(ref data.Polygon, Vertices.ToArray());
		// The result is held in ret so the block can be freed before returning, whatever the base
		// call reports.
		bool ret = ApplyData(modelData, brushData, data);
		// Polygon is released as soon as the base call returns, so nothing may keep or use that
		// pointer after ApplyData ends.
		Marshal.FreeHGlobal(data.Polygon); //free allocated memory
		return ret;
	}

	/// <summary>
	/// The base call fills a default struct, and then Height and the vertices are copied out of it.
	/// Count limits how many Vector3 values are read from Polygon, so a Count of 0 yields no
	/// vertices.
	/// </summary>
	public override void InitData(IntPtr modelData) {
		AttributeData data = new AttributeData();
		InitData(modelData, ref data);
		Height = data.Height;
		Vertices = ReadPtrToObjects<Vector3>(data.Polygon,(int)data.Count);
	}

	/// <summary>
	/// Clearing first makes repeat calls replace the entries instead of appending duplicates. The
	/// entries go in the order Height, then Vertices.
	/// </summary>
	public override void RegisterCached(){
		cachedDatas.Clear();
		cachedDatas.Add(new CachedData<float>(
			getter: () => Height,
			setter: value => Height = value,
			equals:CachedData.DefaultEquals<float>()
		));
		// Both the getter and the setter copy the list, so a snapshot held by the cache and the
		// live Vertices never share one List instance. Without these copies, editing Vertices
		// would also change the stored snapshot, and the equality check would never see a change.
		cachedDatas.Add(new CachedData<List<Vector3>>(
			getter: () => new List<Vector3>(Vertices),
			setter: value => Vertices = new List<Vector3>(value),
			equals:(left,right) => {
				if(left.Count != right.Count) return false;
				for(int i = 0; i < left.Count; i++){
					if(!left[i].Equals(right[i])) return false;
				}
				return true;
			}
		));
	}
}

/// <summary>
/// Within this class, m_Attribute is written only by InitData, so ApplyData sends all zeros and
/// false until InitData has run. There is no RegisterCached override here.
/// </summary>
public class ConeBuilder : Builder {
	/// <summary>
	/// The layout is five 4-byte numbers followed by three one-byte flags. CapZ sits between Z and
	/// OuterRadius, so inserting or reordering fields shifts every later field in the marshaled
	/// bytes.
	/// </summary>
	public struct AttributeData {
		public float Z;
		public float CapZ;
		public float OuterRadius;
		public float InnerRadius;
		public int Sides;
		/// <summary>
		/// MarshalAs I1 sends each bool as a single byte instead of the default four-byte Win32
		/// BOOL, which keeps these three flags at one byte each.
		/// </summary>
		[MarshalAs(UnmanagedType.I1)]public bool AlignToSide;
		[MarshalAs(UnmanagedType.I1)]public bool Hollow;
		[MarshalAs(UnmanagedType.I1)]public bool Pyramid;
	}
	/// <summary>
	/// Because this is a struct field, ApplyData passes a copy of it, while InitData writes into
	/// the field itself through ref.
	/// </summary>
	private AttributeData m_Attribute;

	public ConeBuilder() : base(BuilderType.Cone) {}
	public override bool ApplyData(IntPtr modelData, IntPtr brushData) {
		return ApplyData(modelData, brushData, m_Attribute);
	}

	public override void InitData(IntPtr modelData) {
		InitData(modelData, ref m_Attribute);
	}
}

/// <summary>
/// The same pattern as the cone, minus CapZ, with public setters and a cache list so the attributes
/// can be edited from managed code.
/// </summary>
public class CylinderBuilder : Builder {
	public struct AttributeData {
		public float Z;
		public float OuterRadius;
		public float InnerRadius;
		public int Sides;
		[MarshalAs(UnmanagedType.I1)]public bool AlignToSide;
		[MarshalAs(UnmanagedType.I1)]public bool Hollow;
		[MarshalAs(UnmanagedType.I1)]public bool Prism;
	}
	private AttributeData m_Attribute;
	/// <summary>
	/// Each setter writes one field with no range check, so radii and side counts reach the base
	/// call exactly as given.
	/// </summary>
	public void SetZ(float value) {m_Attribute.Z = value;}
	public void SetOuterRadius(float value) {m_Attribute.OuterRadius = value;}
	public void SetInnerRadius(float value) {m_Attribute.InnerRadius = value;}
	public void SetSides(int value) {m_Attribute.Sides = value;}
	public void SetAlignToSide(bool value) {m_Attribute.AlignToSide = value;}
	public void SetHollow(bool value) {m_Attribute.Hollow = value;}
	public void SetPrism(bool value) {m_Attribute.Prism = value;}

	public CylinderBuilder() : base(BuilderType.Cylinder) {}
	public override bool ApplyData(IntPtr modelData, IntPtr brushData) {
		return ApplyData(modelData, brushData, m_Attribute);
	}

	public override void InitData(IntPtr modelData) {
		InitData(modelData, ref m_Attribute);
	}

	/// <summary>
	/// The entries follow struct order (three floats, Sides, three flags). Each lambda captures
	/// this and assigns into the m_Attribute field itself. If m_Attribute were copied into a local
	/// before building the lambdas, the setters would update a discarded copy.
	/// </summary>
	public override void RegisterCached(){
		cachedDatas.Clear();
		cachedDatas.Add(new CachedData<float>(
			getter: () => m_Attribute.Z,
			setter: value => m_Attribute.Z = value,
			equals:CachedData.DefaultEquals<float>()
		));
		cachedDatas.Add(new CachedData<float>(
			getter: () => m_Attribute.OuterRadius,
			setter: value => m_Attribute.OuterRadius = value,
			equals:CachedData.DefaultEquals<float>()
		));
		cachedDatas.Add(new CachedData<float>(
			getter: () => m_Attribute.InnerRadius,
			setter: value => m_Attribute.InnerRadius = value,
			equals:CachedData.DefaultEquals<float>()
		));
		cachedDatas.Add(new CachedData<int>(
			getter: () => m_Attribute.Sides,
			setter: value => m_Attribute.Sides = value,
			equals:CachedData.DefaultEquals<int>()
		));
		cachedDatas.Add(new CachedData<bool>(
			getter: () => m_Attribute.AlignToSide,
			setter: value => m_Attribute.AlignToSide = value,
			equals:CachedData.DefaultEquals<bool>()
		));
		cachedDatas.Add(new CachedData<bool>(
			getter: () => m_Attribute.Hollow,
			setter: value => m_Attribute.Hollow = value,
			equals:CachedData.DefaultEquals<bool>()
		));
		cachedDatas.Add(new CachedData<bool>(
			getter: () => m_Attribute.Prism,
			setter: value => m_Attribute.Prism = value,
			equals:CachedData.DefaultEquals<bool>()
		));
	}
}

/// <summary>
/// The struct's fields are private and this class has no setters or RegisterCached, so the values
/// change only through InitData, and ApplyData sends them back unchanged.
/// </summary>
public class SphereBuilder : Builder {
	public struct AttributeData {
		private float Radius;
		private int Sides;
		/// <summary>
		/// The TextureMapping value is marked to marshal as a single byte, so it takes one byte
		/// after Sides in the marshaled layout.
		/// </summary>
		[MarshalAs(UnmanagedType.I1)]private TextureMapping TexMapping;
	}
	private AttributeData m_Attribute;

	public SphereBuilder() : base(BuilderType.Sphere) {}
	public override bool ApplyData(IntPtr modelData, IntPtr brushData) {
		return ApplyData(modelData, brushData, m_Attribute);
	}

	public override void InitData(IntPtr modelData) {
		InitData(modelData, ref m_Attribute);
	}
}

/// <summary>
/// A straight-stair builder with nine attributes, set one field at a time through the setters or
/// restored through the cache entries.
/// </summary>
public class LinearStairBuilder : Builder {
	public struct AttributeData {
		public float StepLength;
		public float StepHeight;
		public float StepWidth;
		public float StepTotalLength;
		/// <summary>
		/// The last of five floats. The two ints and two one-byte flags follow, in this order, in
		/// the marshaled layout.
		/// </summary>
		public float AddToFirstStep;
		public int NumSteps;
		public int PlatIndex;
		[MarshalAs(UnmanagedType.I1)]public bool SideGround;
		[MarshalAs(UnmanagedType.I1)]public bool SlopedCeiling;
	}
	private AttributeData m_Attribute;

	public LinearStairBuilder() : base(BuilderType.LinearStair) {}

	public void SetStepLength(float value) {m_Attribute.StepLength = value;}
	public void SetStepHeight(float value) {m_Attribute.StepHeight = value;}
	public void SetStepWidth(float value) {m_Attribute.StepWidth = value;}
	public void SetStepTotalLength(float value) {m_Attribute.StepTotalLength = value;}
	public void SetAddToFirstStep(float value) {m_Attribute.AddToFirstStep = value;}
	/// <summary>
	/// The int setters take any value, negatives included; no bounds are checked in this class.
	/// </summary>
	public void SetNumSteps(int value) {m_Attribute.NumSteps = value;}
	public void SetPlatIndex(int value) {m_Attribute.PlatIndex = value;}
	public void SetSideGround(bool value) {m_Attribute.SideGround = value;}
	public void SetSlopedCeiling(bool value) {m_Attribute.SlopedCeiling = value;}

	public override bool ApplyData(IntPtr modelData, IntPtr brushData) {
		return ApplyData(modelData, brushData, m_Attribute);
	}

	public override void InitData(IntPtr modelData) {
		InitData(modelData, ref m_Attribute);
	}

	/// <summary>
	/// Nine entries, in struct order, each reading and writing one m_Attribute field in place.
	/// </summary>
	public override void RegisterCached(){
		cachedDatas.Clear();
		cachedDatas.Add(new CachedData<float>(
			getter: () => m_Attribute.StepLength,
			setter: value => m_Attribute.StepLength = value,
			equals:CachedData.DefaultEquals<float>()
		));
		cachedDatas.Add(new CachedData<float>(
			getter: () => m_Attribute.StepHeight,
			setter: value => m_Attribute.StepHeight = value,
			equals:CachedData.DefaultEquals<float>()
		));
		cachedDatas.Add(new CachedData<float>(
			getter: () => m_Attribute.StepWidth,
			setter: value => m_Attribute.StepWidth = value,
			equals:CachedData.DefaultEquals<float>()
		));
		cachedDatas.Add(new CachedData<float>(
			getter: () => m_Attribute.StepTotalLength,
			setter: value => m_Attribute.StepTotalLength = value,
			equals:CachedData.DefaultEquals<float>()
		));
		cachedDatas.Add(new CachedData<float>(
			getter: () => m_Attribute.AddToFirstStep,
			setter: value => m_Attribute.AddToFirstStep = value,
			equals:CachedData.DefaultEquals<float>()
		));
		cachedDatas.Add(new CachedData<int>(
			getter: () => m_Attribute.NumSteps,
			setter: value => m_Attribute.NumSteps = value,
			equals:CachedData.DefaultEquals<int>()
		));
		cachedDatas.Add(new CachedData<int>(
			getter: () => m_Attribute.PlatIndex,
			setter: value => m_Attribute.PlatIndex = value,
			equals:CachedData.DefaultEquals<int>()
		));
		cachedDatas.Add(new CachedData<bool>(
			getter: () => m_Attribute.SideGround,
			setter: value => m_Attribute.SideGround = value,
			equals:CachedData.DefaultEquals<bool>()
		));
		cachedDatas.Add(new CachedData<bool>(
			getter: () => m_Attribute.SlopedCeiling,
			setter: value => m_Attribute.SlopedCeiling = value,
			equals:CachedData.DefaultEquals<bool>()
		));
	}

}

/// <summary>
/// A spiral-stair builder. Its rotation total is stored in radians, while its setter takes degrees.
/// </summary>
public class SpiralStairBuilder : Builder {
	public struct AttributeData {
		public float InnerRadius;
		public float StepWidth;
		public float StepHeight;
		public float StepThickness;
		/// <summary>
		/// Stored in radians. SetTotalRadian converts from degrees before storing, but the cache
		/// entry below does not.
		/// </summary>
		public float TotalRadian;
		public int NumStepsPer360;
		public int NumSteps;
		[MarshalAs(UnmanagedType.I1)]public bool SlopedCeiling;
		[MarshalAs(UnmanagedType.I1)]public bool SlopedFloor;
		[MarshalAs(UnmanagedType.I1)]public bool CounterClockwise;
	}
	private AttributeData m_Attribute;

	public SpiralStairBuilder() : base(BuilderType.SpiralStair) {}

	public void SetInnerRadius(float value) {m_Attribute.InnerRadius = value;}
	public void SetStepWidth(float value) {m_Attribute.StepWidth = value;}
	public void SetStepHeight(float value) {m_Attribute.StepHeight = value;}
	public void SetStepThickness(float value) {m_Attribute.StepThickness = value;}
	/// <summary>
	/// Converts degrees to radians in double precision through Math.PI, then narrows to float. For
	/// example, 90 becomes 90 / 180 × π ≈ 1.5708, and 360 becomes ≈ 6.2832.
	/// </summary>
	public void SetTotalRadian(float value) {m_Attribute.TotalRadian = (float)(value / 180.0f * Math.PI);}
	public void SetNumStepsPer360(int value) {m_Attribute.NumStepsPer360 = value;}
	public void SetNumSteps(int value) {m_Attribute.NumSteps = value;}
	public void SetSlopedCeiling(bool value) {m_Attribute.SlopedCeiling = value;}
	public void SetSlopedFloor(bool value) {m_Attribute.SlopedFloor = value;}
	public void SetCounterClockwise(bool value) {m_Attribute.CounterClockwise = value;}

	public override bool ApplyData(IntPtr modelData, IntPtr brushData) {
		return ApplyData(modelData, brushData, m_Attribute);
	}

	public override void InitData(IntPtr modelData) {
		InitData(modelData, ref m_Attribute);
	}

	/// <summary>
	/// Ten entries, in struct order: five floats, two ints, three flags.
	/// </summary>
	public override void RegisterCached(){
		cachedDatas.Clear();
		cachedDatas.Add(new CachedData<float>(
			getter: () => m_Attribute.InnerRadius,
			setter: value => m_Attribute.InnerRadius = value,
			equals:CachedData.DefaultEquals<float>()
		));
		cachedDatas.Add(new CachedData<float>(
			getter: () => m_Attribute.StepWidth,
			setter: value => m_Attribute.StepWidth = value,
			equals:CachedData.DefaultEquals<float>()
		));
		cachedDatas.Add(new CachedData<float>(
			getter: () => m_Attribute.StepHeight,
			setter: value => m_Attribute.StepHeight = value,
			equals:CachedData.DefaultEquals<float>()
		));
		cachedDatas.Add(new CachedData<float>(
			getter: () => m_Attribute.StepThickness,
			setter: value => m_Attribute.StepThickness = value,
			equals:CachedData.DefaultEquals<float>()
		));
		// This entry reads and writes TotalRadian raw, in radians, bypassing SetTotalRadian. A
		// restored value is therefore already in radians and must not be converted again.
		cachedDatas.Add(new CachedData<float>(
			getter: () => m_Attribute.TotalRadian,
			setter: value => m_Attribute.TotalRadian = value,
			equals:CachedData.DefaultEquals<float>()
		));
		cachedDatas.Add(new CachedData<int>(
			getter: () => m_Attribute.NumStepsPer360,
			setter: value => m_Attribute.NumStepsPer360 = value,
			equals:CachedData.DefaultEquals<int>()
		));
		cachedDatas.Add(new CachedData<int>(
			getter: () => m_Attribute.NumSteps,
			setter: value => m_Attribute.NumSteps = value,
			equals:CachedData.DefaultEquals<int>()
		));
		cachedDatas.Add(new CachedData<bool>(
			getter: () => m_Attribute.SlopedCeiling,
			setter: value => m_Attribute.SlopedCeiling = value,
			equals:CachedData.DefaultEquals<bool>()
		));
		cachedDatas.Add(new CachedData<bool>(
			getter: () => m_Attribute.SlopedFloor,
			setter: value => m_Attribute.SlopedFloor = value,
			equals:CachedData.DefaultEquals<bool>()
		));
		cachedDatas.Add(new CachedData<bool>(
			getter: () => m_Attribute.CounterClockwise,
			setter: value => m_Attribute.CounterClockwise = value,
			equals:CachedData.DefaultEquals<bool>()
		));
	}

}

/// <summary>
/// As with the sphere, the struct's fields are private and there are no setters or RegisterCached,
/// so the values change only through InitData.
/// </summary>
public class CurvedStairBuilder : Builder {
	public struct AttributeData {
		private float InnerRadius;
		private float StepHeight;
		private float StepWidth;
		private float AngleOfCurve;
		private float AddToFirstStep;
		private int NumSteps;
		/// <summary>
		/// The flag is marshaled as one byte, after five floats and NumSteps.
		/// </summary>
		[MarshalAs(UnmanagedType.I1)]private bool CounterClockwise;
	}
	private AttributeData m_Attribute;

	public CurvedStairBuilder() : base(BuilderType.CurvedStair) {}

	public override bool ApplyData(IntPtr modelData, IntPtr brushData) {
		return ApplyData(modelData, brushData, m_Attribute);
	}

	public override void InitData(IntPtr modelData) {
		InitData(modelData, ref m_Attribute);
	}
}

/// <summary>
/// Compared with the linear stair, this struct drops AddToFirstStep and adds RotateNum, TurnBack
/// and RightAngle, which changes both the field count and the layout.
/// </summary>
public class LTypeStairBuilder : Builder {
	public struct AttributeData {
		public float StepLength;
		public float StepHeight;
		public float StepWidth;
		public float StepTotalLength;
		/// <summary>
		/// The three ints follow the four floats, and then come the four one-byte flags.
		/// </summary>
		public int NumSteps;
		public int RotateNum;
		public int PlatIndex;
		[MarshalAs(UnmanagedType.I1)]public bool TurnBack;
		[MarshalAs(UnmanagedType.I1)]public bool RightAngle;
		[MarshalAs(UnmanagedType.I1)]public bool SideGround;
		[MarshalAs(UnmanagedType.I1)]public bool SlopedCeiling;
	}
	private AttributeData m_Attribute;

	public void SetStepLength(float value) {m_Attribute.StepLength = value;}
	public void SetStepHeight(float value) {m_Attribute.StepHeight = value;}
	public void SetStepWidth(float value) {m_Attribute.StepWidth = value;}
	public void SetStepTotalLength(float value) {m_Attribute.StepTotalLength = value;}
	public void SetNumSteps(int value) {m_Attribute.NumSteps = value;}
	public void SetRotateNum(int value) {m_Attribute.RotateNum = value;}
	public void SetPlatIndex(int value) {m_Attribute.PlatIndex = value;}
	public void SetTurnBack(bool value) {m_Attribute.TurnBack = value;}
	public void SetRightAngle(bool value) {m_Attribute.RightAngle = value;}
	public void SetSideGround(bool value) {m_Attribute.SideGround = value;}
	public void SetSlopedCeiling(bool value) {m_Attribute.SlopedCeiling = value;}

	public LTypeStairBuilder() : base(BuilderType.LTypeStair) {}
	public override bool ApplyData(IntPtr modelData, IntPtr brushData) {
		return ApplyData(modelData, brushData, m_Attribute);
	}

	public override void InitData(IntPtr modelData) {
		InitData(modelData, ref m_Attribute);
	}

	/// <summary>
	/// Eleven entries, in struct order: four floats, three ints, four flags.
	/// </summary>
	public override void RegisterCached(){
		cachedDatas.Clear();
		cachedDatas.Add(new CachedData<float>(
			getter: () => m_Attribute.StepLength,
			setter: value => m_Attribute.StepLength = value,
			equals:CachedData.DefaultEquals<float>()
		));
		cachedDatas.Add(new CachedData<float>(
			getter: () => m_Attribute.StepHeight,
			setter: value => m_Attribute.StepHeight = value,
			equals:CachedData.DefaultEquals<float>()
		));
		cachedDatas.Add(new CachedData<float>(
			getter: () => m_Attribute.StepWidth,
			setter: value => m_Attribute.StepWidth = value,
			equals:CachedData.DefaultEquals<float>()
		));
		cachedDatas.Add(new CachedData<float>(
			getter: () => m_Attribute.StepTotalLength,
			setter: value => m_Attribute.StepTotalLength = value,
			equals:CachedData.DefaultEquals<float>()
		));
		cachedDatas.Add(new CachedData<int>(
			getter: () => m_Attribute.NumSteps,
			setter: value => m_Attribute.NumSteps = value,
			equals:CachedData.DefaultEquals<int>()
		));
		cachedDatas.Add(new CachedData<int>(
			getter: () => m_Attribute.RotateNum,
			setter: value => m_Attribute.RotateNum = value,
			equals:CachedData.DefaultEquals<int>()
		));
		cachedDatas.Add(new CachedData<int>(
			getter: () => m_Attribute.PlatIndex,
			setter: value => m_Attribute.PlatIndex = value,
			equals:CachedData.DefaultEquals<int>()
		));
		cachedDatas.Add(new CachedData<bool>(
			getter: () => m_Attribute.TurnBack,
			setter: value => m_Attribute.TurnBack = value,
			equals:CachedData.DefaultEquals<bool>()
		));
		cachedDatas.Add(new CachedData<bool>(
			getter: () => m_Attribute.RightAngle,
			setter: value => m_Attribute.RightAngle = value,
			equals:CachedData.DefaultEquals<bool>()
		));
		cachedDatas.Add(new CachedData<bool>(
			getter: () => m_Attribute.SideGround,
			setter: value => m_Attribute.SideGround = value,
			equals:CachedData.DefaultEquals<bool>()
		));
		cachedDatas.Add(new CachedData<bool>(
			getter: () => m_Attribute.SlopedCeiling,
			setter: value => m_Attribute.SlopedCeiling = value,
			equals:CachedData.DefaultEquals<bool>()
		));
	}
}

/// <summary>
/// Matches the L-type stair except for the added PlatWidth float, so the two structs are not
/// interchangeable.
/// </summary>
public class UTypeStairBuilder : Builder {
	public struct AttributeData {
		public float StepLength;
		public float StepHeight;
		public float StepWidth;
		public float StepTotalLength;
		/// <summary>
		/// PlatWidth sits after StepTotalLength and before the ints, so every field after it is
		/// offset by four bytes compared with the L-type layout.
		/// </summary>
		public float PlatWidth;
		public int NumSteps;
		public int RotateNum;
		public int PlatIndex;
		[MarshalAs(UnmanagedType.I1)]public bool TurnBack;
		[MarshalAs(UnmanagedType.I1)]public bool RightAngle;
		[MarshalAs(UnmanagedType.I1)]public bool SideGround;
		[MarshalAs(UnmanagedType.I1)]public bool SlopedCeiling;
	}
	private AttributeData m_Attribute;

	public void SetStepLength(float value) {m_Attribute.StepLength = value;}
	public void SetStepHeight(float value) {m_Attribute.StepHeight = value;}
	public void SetStepWidth(float value) {m_Attribute.StepWidth = value;}
	public void SetStepTotalLength(float value) {m_Attribute.StepTotalLength = value;}
	public void SetPlatWidth(float value) {m_Attribute.PlatWidth = value;}
	public void SetNumSteps(int value) {m_Attribute.NumSteps = value;}
	public void SetRotateNum(int value) {m_Attribute.RotateNum = value;}
	public void SetPlatIndex(int value) {m_Attribute.PlatIndex = value;}
	public void SetTurnBack(bool value) {m_Attribute.TurnBack = value;}
	public void SetRightAngle(bool value) {m_Attribute.RightAngle = value;}
	public void SetSideGround(bool value) {m_Attribute.SideGround = value;}
	public void SetSlopedCeiling(bool value) {m_Attribute.SlopedCeiling = value;}

	public UTypeStairBuilder() : base(BuilderType.UTypeStair) {}
	public override bool ApplyData(IntPtr modelData, IntPtr brushData) {
		return ApplyData(modelData, brushData, m_Attribute);
	}

	public override void InitData(IntPtr modelData) {
		InitData(modelData, ref m_Attribute);
	}

	/// <summary>
	/// Twelve entries, in struct order, with PlatWidth as the fifth. The order matches the struct
	/// fields, so new fields should be added at the matching position.
	/// </summary>
	public override void RegisterCached(){
		cachedDatas.Clear();
		cachedDatas.Add(new CachedData<float>(
			getter: () => m_Attribute.StepLength,
			setter: value => m_Attribute.StepLength = value,
			equals:CachedData.DefaultEquals<float>()
		));
		cachedDatas.Add(new CachedData<float>(
			getter: () => m_Attribute.StepHeight,
			setter: value => m_Attribute.StepHeight = value,
			equals:CachedData.DefaultEquals<float>()
		));
		cachedDatas.Add(new CachedData<float>(
			getter: () => m_Attribute.StepWidth,
			setter: value => m_Attribute.StepWidth = value,
			equals:CachedData.DefaultEquals<float>()
		));
		cachedDatas.Add(new CachedData<float>(
			getter: () => m_Attribute.StepTotalLength,
			setter: value => m_Attribute.StepTotalLength = value,
			equals:CachedData.DefaultEquals<float>()
		));
		cachedDatas.Add(new CachedData<float>(
			getter: () => m_Attribute.PlatWidth,
			setter: value => m_Attribute.PlatWidth = value,
			equals:CachedData.DefaultEquals<float>()
		));
		cachedDatas.Add(new CachedData<int>(
			getter: () => m_Attribute.NumSteps,
			setter: value => m_Attribute.NumSteps = value,
			equals:CachedData.DefaultEquals<int>()
		));
		cachedDatas.Add(new CachedData<int>(
			getter: () => m_Attribute.RotateNum,
			setter: value => m_Attribute.RotateNum = value,
			equals:CachedData.DefaultEquals<int>()
		));
		cachedDatas.Add(new CachedData<int>(
			getter: () => m_Attribute.PlatIndex,
			setter: value => m_Attribute.PlatIndex = value,
			equals:CachedData.DefaultEquals<int>()
		));
		cachedDatas.Add(new CachedData<bool>(
			getter: () => m_Attribute.TurnBack,
			setter: value => m_Attribute.TurnBack = value,
			equals:CachedData.DefaultEquals<bool>()
		));
		cachedDatas.Add(new CachedData<bool>(
			getter: () => m_Attribute.RightAngle,
			setter: value => m_Attribute.RightAngle = value,
			equals:CachedData.DefaultEquals<bool>()
		));
		cachedDatas.Add(new CachedData<bool>(
			getter: () => m_Attribute.SideGround,
			setter: value => m_Attribute.SideGround = value,
			equals:CachedData.DefaultEquals<bool>()
		));
		cachedDatas.Add(new CachedData<bool>(
			getter: () => m_Attribute.SlopedCeiling,
			setter: value => m_Attribute.SlopedCeiling = value,
			equals:CachedData.DefaultEquals<bool>()
		));
	}

}
}
