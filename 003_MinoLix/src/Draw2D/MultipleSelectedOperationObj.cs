/*
 * Declares an empty public class in the Draw2D namespace, with no members.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MinoLix.Draw2D
{
    public class MultipleSelectedOperationObj
    {

    }
}
