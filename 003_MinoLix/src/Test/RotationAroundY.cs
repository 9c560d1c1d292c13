using UnityEngine;

namespace MinoLix.Test
{
    /// <summary>
    /// Test helper that turns its object 5 degrees per frame about Y and wraps back to 0 once past
    /// 360.
    /// </summary>
    public class RotationAroundY : MonoBehaviour
    {
        float delta = 0;

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            gameObject.transform.rotation = Quaternion.Euler(0, delta, 0);
            delta += 5.0f;
            if (delta > 360.0f)
                delta = 0;
        }
    }
}
