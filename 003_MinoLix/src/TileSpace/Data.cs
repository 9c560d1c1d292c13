/*
 * Holds the JSON-serializable description of a tile and of how tiles are laid out. A tile is made
 * of composed polygon pieces with material indices and UV frames, gap lines with a color and
 * width, side material and height, descriptive text fields, and material references. Every class
 * opts in to Newtonsoft.Json, so only members marked JsonProperty are read or written. Vectors and
 * colors travel as comma-joined invariant-culture numbers and are parsed back in the setters.
 * TileData aggregates the parts and LayoutData holds placement settings; each offers Copy,
 * Serialize and DeSerialize, and Serialize drops null members, so absent sections keep their
 * constructor defaults when read back.
 */
namespace MinoLix.TileSpace
{
  using UnityEngine;
  using System.Collections.Generic;
  using System.Globalization;
  using MinoLix.Game;
  using Newtonsoft.Json;
  using MinoLix.GPCWrapper;

  /// <summary>
  /// Reading accepts either a single piece (xml_subData) or an array (xml_subDatas), and both
  /// append to the same list. Writing emits only the array, because xml_subData has no getter and
  /// so cannot be read for output.
  /// </summary>
  [JsonObject(MemberSerialization.OptIn)]
  public class ComposeData
  {
    [JsonObject(MemberSerialization.OptIn)]
    public class SubComposeData
    {
      [JsonProperty]
      string xml_matIdx
      {
        get { return MatIdx.ToString(); }
        set { MatIdx = int.Parse(value); }
      }
      [JsonProperty]
      string[] xml_vertices
      {
        // Each vertex becomes "x,y" in invariant culture; for example (0.5, 2) gives "0.5,2". A
        // null Vertices array yields null, which Serialize then omits.
        get
        {
          if (Vertices == null)
            return null;
          string[] strs = new string[Vertices.Length];
          for (int i = 0; i < Vertices.Length; i++)
            strs[i] = Vertices[i].x.ToString(CultureInfo.InvariantCulture) + "," + Vertices[i].y.ToString(CultureInfo.InvariantCulture);
          return strs;
        }
        set
        {
          // Allocates a new array sized to the JSON array, then fills each element in place.
          // Assigning Vertices[i].x works because array elements are struct storage reached
          // through the array reference. Only the first two comma parts of each entry are used.
          Vertices = new Vector2[value.Length];
          for (int i = 0; i < value.Length; i++)
          {
            string[] temp = value[i].Split(',');
            Vertices[i].x = float.Parse(temp[0], CultureInfo.InvariantCulture);
            Vertices[i].y = float.Parse(temp[1], CultureInfo.InvariantCulture);
          }
        }
      }
      /// <summary>
      /// UVBase, UDir and VDir are public fields, so the setters can assign their x and y
      /// components directly, which would not compile if they were properties.
      /// </summary>
      [JsonProperty]
      string xml_uv_base
      {
        get
        {
          return UVBase.x.ToString(CultureInfo.InvariantCulture) + "," + UVBase.y.ToString(CultureInfo.InvariantCulture);
        }
        set
        {
          string[] temp = value.Split(',');
          UVBase.x = float.Parse(temp[0], CultureInfo.InvariantCulture);
          UVBase.y = float.Parse(temp[1], CultureInfo.InvariantCulture);
        }
      }
      [JsonProperty]
      string xml_uv_u
      {
        get
        {
          return UDir.x.ToString(CultureInfo.InvariantCulture) + "," + UDir.y.ToString(CultureInfo.InvariantCulture);
        }
        set
        {
          string[] temp = value.Split(',');
          UDir.x = float.Parse(temp[0], CultureInfo.InvariantCulture);
          UDir.y = float.Parse(temp[1], CultureInfo.InvariantCulture);
        }
      }
      [JsonProperty]
      string xml_uv_v
      {
        get
        {
          return VDir.x.ToString(CultureInfo.InvariantCulture) + "," + VDir.y.ToString(CultureInfo.InvariantCulture);
        }
        set
        {
          string[] temp = value.Split(',');
          VDir.x = float.Parse(temp[0], CultureInfo.InvariantCulture);
          VDir.y = float.Parse(temp[1], CultureInfo.InvariantCulture);
        }
      }
      [JsonProperty]
      string xml_uv_unit
      {
        get { return UVUnit.ToString(); }
        set { UVUnit = float.Parse(value); }
      }

      int m_matIdx;
      public int MatIdx { get { return m_matIdx; } set { m_matIdx = value; } }

      Vector2[] m_vertices;
      public Vector2[] Vertices { get { return m_vertices; } set { m_vertices = value; } }

      /// <summary>
      /// These defaults apply when the JSON omits the matching keys: origin base, U along +x, V
      /// along +y, unit 1.
      /// </summary>
      public Vector2 UVBase = Vector2.zero;
      public Vector2 UDir = Vector2.right;
      public Vector2 VDir = Vector2.up;
      public float UVUnit = 1.0f;
    }

    [JsonProperty]
    SubComposeData xml_subData { set { m_subDatas.Add(value); } }

    [JsonProperty]
    SubComposeData[] xml_subDatas
    {
      // Returns a snapshot array, so changing it after serialization does not touch the list. A
      // null list, which is possible through the SubDatas setter, yields null and is omitted from
      // the output.
      get
      {
        if (SubDatas == null)
          return null;
        return SubDatas.ToArray();
      }
      set
      {
        // Appends rather than replaces, so pieces given under both keys all end up in the list.
        m_subDatas.AddRange(value);
      }
    }

    List<SubComposeData> m_subDatas = new List<SubComposeData>();
    public List<SubComposeData> SubDatas { get { return m_subDatas; } set { m_subDatas = value; } }

    /// <summary>
    /// The list is new but holds the same SubComposeData instances, so editing a piece's Vertices
    /// or UV fields through the copy also changes the original. Only adding or removing pieces is
    /// independent.
    /// </summary>
    public ComposeData Copy()
    {
      ComposeData copy = new ComposeData();
      if (SubDatas != null)
      {
        copy.SubDatas = new List<SubComposeData>();
        copy.SubDatas.AddRange(SubDatas);
      }
      return copy;
    }
  }

  /// <summary>
  /// Holds gap lines as start/end segments plus one shared color and width. As with ComposeData,
  /// single and array inputs both append to one list.
  /// </summary>
  [JsonObject(MemberSerialization.OptIn)]
  public class GapData
  {
    [JsonObject(MemberSerialization.OptIn)]
    public class SubGapData
    {
      [JsonProperty]
      string xml_start
      {
        get
        {
          return Start.x.ToString(CultureInfo.InvariantCulture) + "," + Start.y.ToString(CultureInfo.InvariantCulture);
        }
        // Start is a property returning a struct copy, so the whole Vector2 is rebuilt instead of
        // setting x and y separately.
        set
        {
          string[] temp = value.Split(',');
          Start = new Vector2(float.Parse(temp[0], CultureInfo.InvariantCulture), float.Parse(temp[1], CultureInfo.InvariantCulture));
        }
      }

      [JsonProperty]
      string xml_end
      {
        get
        {
          return End.x.ToString(CultureInfo.InvariantCulture) + "," + End.y.ToString(CultureInfo.InvariantCulture);
        }
        set
        {
          string[] temp = value.Split(',');
          End = new Vector2(float.Parse(temp[0], CultureInfo.InvariantCulture), float.Parse(temp[1], CultureInfo.InvariantCulture));
        }
      }

      Vector2 m_startPoint;
      public Vector2 Start { get { return m_startPoint; } set { m_startPoint = value; } }

      Vector2 m_endPoint;
      public Vector2 End { get { return m_endPoint; } set { m_endPoint = value; } }
    }

    [JsonProperty]
    string xml_color
    {
      // Writes r,g,b,a in that order in invariant culture; the default Color.black gives
      // "0,0,0,1". The setter expects all four parts.
      get { return Color.r.ToString(CultureInfo.InvariantCulture) + "," + Color.g.ToString(CultureInfo.InvariantCulture) + "," + Color.b.ToString(CultureInfo.InvariantCulture) + "," + Color.a.ToString(CultureInfo.InvariantCulture); }
      set
      {
        string[] temp = value.Split(',');
        float r = float.Parse(temp[0], CultureInfo.InvariantCulture);
        float g = float.Parse(temp[1], CultureInfo.InvariantCulture);
        float b = float.Parse(temp[2], CultureInfo.InvariantCulture);
        float a = float.Parse(temp[3], CultureInfo.InvariantCulture);
        Color = new Color(r, g, b, a);
      }
    }
    /// <summary>
    /// Not marked JsonProperty, so this value survives Copy but not a Serialize/DeSerialize round
    /// trip.
    /// </summary>
    int m_releateCompose;

    [JsonProperty]
    string xml_width
    {
      get { return (Width).ToString(); }
      // A null value leaves Width at its default of 0.002.
      set
      {
        if (value == null) return;
        Width = float.Parse(value);
      }
    }

    [JsonProperty]
    SubGapData xml_subData { set { m_subGapDatas.Add(value); } }

    [JsonProperty]
    SubGapData[] xml_subDatas
    {
      get
      {
        if (SubDatas == null)
          return null;
        return SubDatas.ToArray();
      }
      set
      {
        m_subGapDatas.AddRange(value);
      }
    }

    Color m_color = Color.black;
    List<SubGapData> m_subGapDatas = new List<SubGapData>();
    float m_width = 0.002f;

    public List<SubGapData> SubDatas { get { return m_subGapDatas; } set { m_subGapDatas = value; } }
    public  Color Color { get { return m_color; } set { m_color = value; } }
    public float Width { get { return m_width; } set { m_width = value; } }

    public int ReleateCompose { get { return m_releateCompose; } set { m_releateCompose = value; } }
    /// <summary>
    /// Copies the scalar values and builds a new list that still references the same SubGapData
    /// objects.
    /// </summary>
    public GapData Copy()
    {
      GapData copy = new GapData();
      copy.ReleateCompose = ReleateCompose;
      copy.Color = Color;
      copy.Width = Width;
      if (SubDatas != null)
      {
        copy.SubDatas = new List<SubGapData>();
        copy.SubDatas.AddRange(SubDatas);
      }

      return copy;
    }
  }

  /// <summary>
  /// Defaults are material index 0 and height 0.005 when the JSON omits either key.
  /// </summary>
  [JsonObject(MemberSerialization.OptIn)]
  public class SideData
  {
    int m_matIdx;
    float m_height = 0.005f;
    [JsonProperty]
    string xml_matIdx
    {
      get { return MatIdx.ToString(); }
      set { MatIdx = int.Parse(value); }
    }

    [JsonProperty]
    string xml_height
    {
      get { return Height.ToString(); }
      set { Height = float.Parse(value); }
    }

    public int MatIdx { get { return m_matIdx; } set { m_matIdx = value; } }
    public float Height { get { return m_height; } set { m_height = value; } }
    public SideData Copy()
    {
      SideData copy = new SideData();
      copy.MatIdx = MatIdx;
      copy.Height = Height;
      return copy;
    }
  }

  /// <summary>
  /// Four free-text fields passed straight through. Null fields are left out by Serialize, and Copy
  /// copies the string references.
  /// </summary>
  [JsonObject(MemberSerialization.OptIn)]
  public class TileParamsData
  {
    string m_title;
    string m_type;
    string m_color;
    string m_brand;

    [JsonProperty]
    string xml_title
    {
      get { return Title; }
      set { Title = value; }
    }

    [JsonProperty]
    string xml_type
    {
      get { return Type; }
      set { Type = value; }
    }

    [JsonProperty]
    string xml_color
    {
      get { return Color; }
      set { Color = value; }
    }

    [JsonProperty]
    string xml_brand
    {
      get { return Brand; }
      set { Brand = value; }
    }

    public string Title { get { return m_title; } set { m_title = value; } }
    public string Type { get { return m_type; } set { m_type = value; } }
    public string Color { get { return m_color; } set { m_color = value; } }
    public string Brand { get { return m_brand; } set { m_brand = value; } }
    public TileParamsData Copy()
    {
      TileParamsData copy = new TileParamsData();
      copy.Title = Title;
      copy.Type = Type;
      copy.Color = Color;
      copy.Brand = Brand;
      return copy;
    }
  }

  [JsonObject(MemberSerialization.OptIn)]
  public class MatData
  {
    [JsonObject(MemberSerialization.OptIn)]
    public class MatInfo
    {
      /// <summary>
      /// Set-only alias, so input may name the value "xml_guid" or "Guid". Output always uses
      /// "Guid", since that field is public and readable.
      /// </summary>
      [JsonProperty]
      string xml_guid { set { Guid = value; } }
      [JsonProperty]
      public string Guid;

      /// <summary>
      /// Not serialized, so after deserialization it stays null until something assigns it.
      /// </summary>
      public EmMaterial Material;
      public MatInfo Copy()
      {
        return new MatInfo() { Guid = Guid, Material = Material };
      }
    }

    /// <summary>
    /// Counts entries regardless of whether their Material is set.
    /// </summary>
    public bool HasMat { get { return m_matInfos.Count > 0; } }

    [JsonProperty]
    MatInfo xml_matInfo { set { MatInfos.Add(value); } }

    [JsonProperty]
    MatInfo[] xml_matInfos { set { MatInfos.AddRange(value); } }

    /// <summary>
    /// Serialized both ways. The alias setters above append to the same list that this property
    /// exposes.
    /// </summary>
    [JsonProperty]
    public List<MatInfo> MatInfos { get { return m_matInfos; } set { m_matInfos = value; } }
    /// <summary>
    /// Each MatInfo is duplicated, but the duplicate still points at the same EmMaterial instance.
    /// </summary>
    public MatData Copy()
    {
      MatData copy = new MatData();
      copy.MatInfos = new List<MatInfo>();
      for (int i = 0; i < MatInfos.Count; i++)
        copy.MatInfos.Add(MatInfos[i].Copy());
      return copy;
    }

    List<MatInfo> m_matInfos = new List<MatInfo>();
    /// <summary>
    /// Returns one entry per MatInfo in the same order, including null materials.
    /// </summary>
    public List<EmMaterial> GetMaterials()
    {
      if (MatInfos == null) return null;

      List<EmMaterial> mats = new List<EmMaterial>();
      for (int i = 0; i < MatInfos.Count; i++)
        mats.Add(MatInfos[i].Material);

      return mats;
    }

    /// <summary>
    /// Skips entries whose Material is null and drops repeated Guids, keeping first-seen order. For
    /// example, entries [A with material, B without, A with material] give ["A"].
    /// </summary>
    public List<string> GetGuids()
    {
      List<string> guids = new List<string>();
      if (MatInfos != null)
      {
        for (int i = 0; i < MatInfos.Count; i++)
        {
          if (MatInfos[i].Material != null &&
              !guids.Contains(MatInfos[i].Guid))
            guids.Add(MatInfos[i].Guid);
        }
      }
      return guids;
    }
  }

  [JsonObject(MemberSerialization.OptIn)]
  public class TileData
  {
    ComposeData m_composeData;
    GapData m_gapData;
    SideData m_sideData;
    /// <summary>
    /// Params and material data start non-null, while the compose, gap and side sections start null
    /// and stay null unless assigned or present in the JSON.
    /// </summary>
    TileParamsData m_tileParamsData = new TileParamsData();
    MatData m_matData = new MatData();

    float m_xScale = 1.0f;
    float m_yScale = 1.0f;

    float m_InitWidth = 1.0f;
    float m_InitLength = 1.0f;
    [JsonProperty]
    string xml_xScale
    {
      get { return XScale.ToString(); }
      set { XScale = float.Parse(value); }
    }

    [JsonProperty]
    string xml_yScale
    {
      get { return YScale.ToString(); }
      set { YScale = float.Parse(value); }
    }

    [JsonProperty]
    string xml_initWidth
    {
      get { return InitWidth.ToString(); }
      set { InitWidth = float.Parse(value); }
    }

    /// <summary>
    /// The JSON key says height but maps to InitLength.
    /// </summary>
    [JsonProperty]
    string xml_initHeight
    {
      get { return InitLength.ToString(); }
      set { InitLength = float.Parse(value); }
    }

    [JsonProperty]
    ComposeData xml_composeData { get { return ComposeData; } set { ComposeData = value; } }

    [JsonProperty]
    GapData xml_gapData { get { return GapData; } set { GapData = value; } }

    [JsonProperty]
    SideData xml_sideData { get { return SideData; } set { SideData = value; } }

    [JsonProperty]
    TileParamsData xml_tileParamsData { get { return TileParamsData; } set { TileParamsData = value; } }

    [JsonProperty]
    MatData xml_matData { get { return MatData; } set { MatData = value; } }

    public ComposeData ComposeData { get { return m_composeData; } set { m_composeData = value; } }
    public GapData GapData { get { return m_gapData; } set { m_gapData = value; } }

    public SideData SideData { get { return m_sideData; } set { m_sideData = value; } }
    public TileParamsData TileParamsData { get { return m_tileParamsData; } set { m_tileParamsData = value; } }
    public MatData MatData { get { return m_matData; } set { m_matData = value; } }

    public float YScale { get { return m_yScale; } set { m_yScale = value; } }
    public float XScale { get { return m_xScale; } set { m_xScale = value; } }
    public float InitWidth { get { return m_InitWidth; } set { m_InitWidth = value; } }
    public float InitLength { get { return m_InitLength; } set { m_InitLength = value; } }

    /// <summary>
    /// Calls Copy on each non-null section. When TileParamsData is null, the copy keeps the fresh
    /// default created by its constructor instead of null.
    /// </summary>
    public TileData Copy()
    {
      TileData copy = new TileData();
      if (ComposeData != null)
        copy.ComposeData = ComposeData.Copy();
      if (GapData != null)
        copy.GapData = GapData.Copy();
      copy.MatData = MatData.Copy();

      if (SideData != null)
        copy.SideData = SideData.Copy();
      if (TileParamsData != null)
        copy.TileParamsData = TileParamsData.Copy();
      copy.XScale = XScale;
      copy.YScale = YScale;
      copy.InitLength = InitLength;
      copy.InitWidth = InitWidth;
      return copy;
    }

    /// <summary>
    /// With NullValueHandling.Ignore, null sections and null strings are left out of the output,
    /// for example a tile that has no gap data.
    /// </summary>
    public string Serialize()
    {
      JsonSerializerSettings setting = new JsonSerializerSettings();
      setting.NullValueHandling = NullValueHandling.Ignore;
      return JsonConvert.SerializeObject(this, setting);
    }

    public static TileData DeSerialize(string jData)
    {
      TileData tileData = JsonConvert.DeserializeObject<TileData>(jData);
      return tileData;
    }
  }

  /// <summary>
  /// Layout settings: rotation, offset, alignment, row-stagger style and thickness. Clip polygons
  /// are held only in memory.
  /// </summary>
  [JsonObject(MemberSerialization.OptIn)]
  public class LayoutData
  {
    float m_RotationAngle;
    Vector2 m_offset;
    AreaAlignment m_alignment = AreaAlignment.Center;
    LayoutWayStyle m_layoutWayStyle;

    /// <summary>
    /// Not serialized and not copied by Copy, so a round trip or a copy starts with an empty
    /// dictionary.
    /// </summary>
    Dictionary<Polygon, GpcOperation> m_dicClipPolygon = new Dictionary<Polygon, GpcOperation>();

    [JsonProperty]
    public float Thickness
    {
      get { return m_thickness; }
      set { m_thickness = value; }
    }
    [JsonProperty]
    string m_offsetString
    {
      get { return Offset.x.ToString(CultureInfo.InvariantCulture) + "," + Offset.y.ToString(CultureInfo.InvariantCulture); }
      // A null value leaves Offset at Vector2.zero.
      set
      {
        if (value == null)
          return;
        string[] temp = value.Split(',');
        Offset = new Vector2(float.Parse(temp[0], CultureInfo.InvariantCulture), float.Parse(temp[1], CultureInfo.InvariantCulture));
      }
    }

    [JsonProperty]
    public float RotationAngle { get { return m_RotationAngle; } set { m_RotationAngle = value; } }
    public Vector2 Offset { get { return m_offset; } set { m_offset = value; } }

    [JsonProperty]
    public AreaAlignment Alignment { get { return m_alignment; } set { m_alignment = value; } }

    [JsonProperty]
    public LayoutWayStyle LayoutWayStyle { get { return m_layoutWayStyle; } set { m_layoutWayStyle = value; } }

    float m_thickness = 0.0001f;

    public Dictionary<Polygon, GpcOperation> DicClipPolygon { get { return m_dicClipPolygon; } set { m_dicClipPolygon = value; } }

    /// <summary>
    /// Returns a per-row shift in x, while y stays 0. Flat returns zero, and any style not listed
    /// falls back to the 3-6-9 pattern. The col argument does not affect the result.
    /// </summary>
    public Vector2 LayoutWay(int row, int col)
    {
      Vector2 way = Vector2.zero;
      switch (LayoutWayStyle)
      {
        case LayoutWayStyle.e_IShaper:
          way = LayoutWayForIShaper(row, col);
          break;
        case LayoutWayStyle.e_369:
          way = LayoutWayFor369(row, col);
          break;
        case LayoutWayStyle.e_Flat:
          break;
        default:
          way = LayoutWayFor369(row, col);
          break;
      }
      return way;
    }

    /// <summary>
    /// Copies only the value settings; DicClipPolygon is not carried over.
    /// </summary>
    public LayoutData Copy()
    {
      return new LayoutData()
      {
        RotationAngle = RotationAngle,
        Offset = Offset,
        Alignment = Alignment,
        LayoutWayStyle = LayoutWayStyle,
        Thickness = Thickness,
      };
    }

    /// <summary>
    /// Odd rows shift by half (row 3 gives 0.5), and even rows give zero. In C# a negative odd row
    /// gives -1 % 2 == -1, so it is not shifted.
    /// </summary>
    Vector2 LayoutWayForIShaper(int row, int col)
    {
      Vector2 way = Vector2.zero;
      if (row % 2 == 1)
        way.x = 0.5f;
      return way;
    }

    /// <summary>
    /// Cycles every three rows: row 0 gives 0.3, row 1 gives 0.6, row 2 gives 0, and row 4 gives
    /// 0.6 again. A negative row yields a negative remainder that matches no case, so it gives
    /// zero.
    /// </summary>
    Vector2 LayoutWayFor369(int row, int col)
    {
      Vector2 way = Vector2.zero;
      switch (row % 3)
      {
        case 0:
          way.x = 0.3f;
          break;
        case 1:
          way.x = 0.6f;
          break;
        case 2:
          way.x = 0.0f;
          break;
      }
      return way;
    }

    /// <summary>
    /// Null members are left out, and the Offset string is always written because Offset is a
    /// struct.
    /// </summary>
    public string Serialize()
    {
      JsonSerializerSettings setting = new JsonSerializerSettings();
      setting.NullValueHandling = NullValueHandling.Ignore;
      return JsonConvert.SerializeObject(this, setting);
    }

    /// <summary>
    /// Members missing from the JSON keep their constructor defaults, such as Center alignment and
    /// a thickness of 0.0001.
    /// </summary>
    public static LayoutData DeSerialize(string jData)
    {
      LayoutData tileData = JsonConvert.DeserializeObject<LayoutData>(jData);

      return tileData;
    }
  }
}
