/*
 * Places prefab-based markers in the scene and stores camera settings as JSON. BillBoard
 * instantiates a prefab whose first child is a quad, and exposes the root's position and active
 * flag and the quad's material color. CameraFlag builds on it with a numbered 3D text label, a
 * camera height and a lookup of the room on its floor that contains it. CameraVisualStruct holds a
 * camera's level, type, field of view, viewport, rotation and positions. It converts them to and
 * from a JSON object whose vector fields are comma-separated strings.
 */
using System.Globalization;
using UnityEngine;
using MinoLix.Game.HouseManager;

namespace MinoLix.RenderView
{
    /// <summary>
    /// 2D billboard
    /// </summary>
    public class BillBoard
    {
        /// <summary>
        /// Root instance created from the prefab; Position, IsAvtive and GetBillBoard all act on
        /// this object.
        /// </summary>
        protected GameObject m_BillBoardObj;
        /// <summary>
        /// First child of the root; CameraFlag parents its text label under it.
        /// </summary>
        protected GameObject m_Quad;
        protected MeshRenderer m_QuadRender;

        /// <summary>
        /// Create a billboard 
        /// </summary>
        /// <param name="prefabName"></param>
        /// <param name="position"></param>
        public BillBoard(string prefabName,Vector3 position)
        {
            // The prefab is looked up by name under Resources/Prefab/Models; if none is found,
            // Resources.Load returns null and Instantiate throws.
            m_BillBoardObj = GameObject.Instantiate(Resources.Load<GameObject>("Prefab/Models/" + prefabName));
            
            // Requires the prefab to have at least one child, and that child must carry a
            // MeshRenderer, since every color access goes through it.
            m_Quad =m_BillBoardObj.transform.GetChild(0).gameObject;
            m_QuadRender =m_Quad.GetComponent<MeshRenderer>();

            m_BillBoardObj.transform.position = position;
        }

        public Vector3 Position
        {
            get
            {
                return m_BillBoardObj.transform.position;
            }
            set
            {
                m_BillBoardObj.transform.position = value;
            }
        }
        /// <summary>
        /// Reads activeInHierarchy but writes through SetActive, so after setting true the getter
        /// still returns false while any parent is inactive.
        /// </summary>
        public bool IsAvtive
        {
            get
            {
                return m_BillBoardObj.activeInHierarchy;
            }
            set
            {
                m_BillBoardObj.SetActive(value);
            }
        }

        /// <summary>
        /// Get billboard .
        /// </summary>
        /// <returns></returns>
        public GameObject GetBillBoard()
        {
            return m_BillBoardObj;
        }

        /// <summary>
        /// Set color .
        /// </summary>
        /// <param name="col"></param>
        public void SetColor(Color col)
        {
            // Renderer.material gives this renderer its own material instance, so the change does
            // not reach other objects that use the prefab's shared material.
            m_QuadRender.material.color = col;
        }

        /// <summary>
        /// Get color .
        /// </summary>
        /// <returns></returns>
        public Color GetColor()
        {
            return m_QuadRender.material.color;
        }
    }

    /// <summary>
    /// Billboard loaded from the CameraFlag prefab that marks a camera spot on a floor and shows a
    /// number label.
    /// </summary>
    public class CameraFlag:BillBoard
    {
        public bool CanMove { get; set; }
        public bool IsShow { get; set; }
        public Floor OwnerFloor { get; set; }

        TextMesh m_3DText;
        int m_index;


        public string RenderGrade { get; set; } = "LD";

        /// <summary>
        /// Used only as the y of GetCameraPos, where it replaces the flag's own height.
        /// </summary>
        public float CameraHeight { get; set; } = 10;

        public CameraFlag(Vector3 pos,Floor owner):base("CameraFlag", pos)
        {
            OwnerFloor = owner;

            // The label is a separate prefab parented to the quad, so it moves and hides together
            // with the billboard.
            GameObject o3DText=GameObject.Instantiate(Resources.Load<GameObject>("Prefab/Models/CameraFlag3DText"));
            o3DText.transform.parent = m_Quad.transform;

            Vector3 vPos = m_Quad.transform.position ;
            // Assigning transform.parent keeps the world position, so the label is then placed
            // explicitly 0.001 above the quad's position in y.
            o3DText.transform.position = new Vector3(vPos.x, vPos.y + 0.001f, vPos.z);

            m_3DText = o3DText.GetComponent<TextMesh>();
        }

        public void SetIndex(int index)
        {
            // When there is no text component nothing is stored, and GetIndex keeps returning the
            // previous index.
            if(m_3DText != null)
            {
                m_index = index;
                // The label is one-based: index 0 shows 1, and index 4 shows 5.
                m_3DText.text = (index + 1).ToString();
            }
            
        }

        public int GetIndex()
        {
            return m_index;
        }

        /// <summary>
        /// 获取相机的位置.
        /// </summary>
        /// <returns></returns>
        public Vector3 GetCameraPos()
        {
            // Example: a flag at (3, 0, 5) with the default height 10 gives (3, 10, 5).
            return new Vector3(Position.x,CameraHeight,Position.z);
        }

        /// <summary>
        /// 放到渲染任务列表
        /// </summary>
        public void SetToRenderTask(Color col)
        {
            // Only recolors the quad; no list is touched here.
            SetColor(col);
        }

        /// <summary>
        /// Determine whether to Flag in a room .
        /// </summary>
        /// <returns></returns>
        public Room GetCameraFlagOwner()
        {
            // Rooms are tested in list order and the first match wins, so a point on an outline
            // shared by two rooms goes to the one listed first.
            Vector2 pos = CGMath.Vector3ToVector2(Position);
            System.Collections.Generic.List<Room> clst = OwnerFloor.GetRooms();
            for (int i = 0; i < clst.Count; i++)
            {
                // A room matches when the point is inside it by scan line or within 0.001 of its
                // outline; null is returned when nothing matches, including when the floor has no
                // rooms.
                if (clst[i].IsPointInRoomByScanLine(pos, false) || clst[i].IsPointOnLine(pos, 0.001f))
                {
                    return clst[i];
                }
            }

            return null;
        }
 
    }

    public struct CameraVisualStruct
    {
        public int Level { get; set; }    
        public ECameraType CameraType {get;set;}
        public float Fov{ get;set;}
        public Rect ViewPort{ get;set;}
        public Quaternion Rotation{ get;set;}
        public Vector3 CamrPosition{ get;set;}    
        public Vector3 CharaterPosition{ get;set;}

        public void SerializeIn(string jData)
        {
            // Null input, or JSON that yields no entries, leaves every field at its current value.
            if (jData == null)
                return;

            System.Collections.Generic.Dictionary<string, object> value = LitJson.JsonMapper.ToObject<System.Collections.Generic.Dictionary<string, object>>(jData);
            if (value == null || value.Count == 0)
                return;

            // RenderSolution takes precedence and is shifted up by one, so a RenderSolution of 2
            // gives Level 3. SerializeOut always writes Level, so its own output takes the second
            // branch.
            if (value.ContainsKey("RenderSolution"))
                Level = int.Parse(value["RenderSolution"].ToString()) + 1;
            else
                Level = (int)value["Level"];

            // CameraTag must name an ECameraType member, or Enum.Parse throws; any missing key
            // throws from the dictionary indexer.
            CameraType = (ECameraType)System.Enum.Parse(typeof(ECameraType), value["CameraTag"].ToString());
            Fov = float.Parse(value["Fov"].ToString());

            // Vectors are stored as comma-separated strings such as "x,y,w,h". Parsing and
            // formatting both use the invariant culture, so they must match.
            string[] vInfo= value["ViewPort"].ToString().Split(',');
            // Each field needs at least four comma-separated parts; any extra parts are ignored.
            ViewPort = new Rect(float.Parse(vInfo[0], CultureInfo.InvariantCulture), float.Parse(vInfo[1], CultureInfo.InvariantCulture), float.Parse(vInfo[2], CultureInfo.InvariantCulture), float.Parse(vInfo[3], CultureInfo.InvariantCulture));

            vInfo = value["Rotation"].ToString().Split(',');
            Rotation = new Quaternion(float.Parse(vInfo[0], CultureInfo.InvariantCulture), float.Parse(vInfo[1], CultureInfo.InvariantCulture), float.Parse(vInfo[2], CultureInfo.InvariantCulture), float.Parse(vInfo[3], CultureInfo.InvariantCulture));

            vInfo = value["CamrPosition"].ToString().Split(',');
            CamrPosition = new Vector3(float.Parse(vInfo[0], CultureInfo.InvariantCulture), float.Parse(vInfo[1], CultureInfo.InvariantCulture), float.Parse(vInfo[2], CultureInfo.InvariantCulture));

            vInfo = value["CharaterPosition"].ToString().Split(',');
            CharaterPosition = new Vector3(float.Parse(vInfo[0], CultureInfo.InvariantCulture), float.Parse(vInfo[1], CultureInfo.InvariantCulture), float.Parse(vInfo[2], CultureInfo.InvariantCulture));

        }
        public string SerializeOut()
        {
            System.Collections.Generic.Dictionary<string, object> value = new System.Collections.Generic.Dictionary<string, object>();
            value["Level"] = Level;
            value["CameraTag"] = CameraType;
            // Fov is written as a double; SerializeIn reads it back through its string form.
            value["Fov"] = (double)Fov;
            value["ViewPort"] = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", ViewPort.x, ViewPort.y, ViewPort.width, ViewPort.height);
            value["Rotation"] = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", Rotation.x, Rotation.y, Rotation.z,Rotation.w);
            value["CamrPosition"] = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", CamrPosition.x, CamrPosition.y, CamrPosition.z);
            value["CharaterPosition"] = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", CharaterPosition.x, CharaterPosition.y, CharaterPosition.z);

            return LitJson.JsonMapper.ToJson(value);
        }
          
    }
}
