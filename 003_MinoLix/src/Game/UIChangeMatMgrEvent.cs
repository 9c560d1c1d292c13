/*
 * Declares two empty ObservedEvent subclasses that differ only by type.
 */
using MinoLix;
using UnityEngine;

namespace MinoLix.Game
{
    public class Obj3DAttach2Group : ObservedEvent
    {

    }

    public class Obj3DDetachFromGroup : ObservedEvent
    {

    }
}
