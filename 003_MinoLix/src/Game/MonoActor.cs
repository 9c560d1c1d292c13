/*
 * Drives a Spawn3D through a per-frame move sequence. StartMove arms it, and Update then calls the
 * object's begin, trial and continuous move hooks in turn. StopMove routes it to the end hook
 * before it returns to rest. The object is unpickable from StartMove until StopMove.
 */
using UnityEngine;

namespace MinoLix.Game
{
    /// <summary>
    /// 移动代理
    /// </summary>
    public class MonoActor : MonoBehaviour
    {
        private Spawn3D m_obj3D = null;

        /// <summary>
        /// Still, then BeginMove after StartMove, then TestMove once OnMoveBegin succeeds, then
        /// Moving once an OnMoving call succeeds; StopMove forces EndMove from any state, and the
        /// next Update returns to Still.
        /// </summary>
        enum MoveState
        {
            Still = 0,

            BeginMove,

            TestMove,

            Moving,

            EndMove,
        }

        MoveState m_CurState = MoveState.Still;
        private MoveState CurState { get { return m_CurState; } set { m_CurState = value; } }

        Vector3 m_vInitHit = Vector3.zero;
        public Spawn3D GetObject3D()
        {
            return m_obj3D;
        }
        public void SetObject3D(Spawn3D obj3D)
        {
            m_obj3D = obj3D;
        }


        public bool IsMoving()
        {
            return CurState == MoveState.Moving;
        }

        Ray m_InitRay;
        /// <summary>
        /// Ignored unless idle, so a second call during a move neither restarts it nor replaces the
        /// saved ray and hit point; SetObject3D must have been called first.
        /// </summary>
        public void StartMove(Ray initRay, Vector3 initHit)
        {
            if (CurState == MoveState.Still)
            {
                m_obj3D.SetPickable(false);
                CurState = MoveState.BeginMove;
                m_InitRay = initRay;

                m_vInitHit = initHit;
            }
        }

        /// <summary>
        /// Unlike StartMove this applies in any state, even Still, so OnMoveEnd runs on the next
        /// Update whether or not a move began.
        /// </summary>
        public void StopMove()
        {
            CurState = MoveState.EndMove;
            m_obj3D.SetPickable(true);
        }

        void Update()
        {
            switch (CurState)
            {
                // Retried every frame until OnMoveBegin reports success.
                case MoveState.BeginMove:
                    {
                        if (m_obj3D.OnMoveBegin(m_InitRay, m_vInitHit))
                        {
                            CurState = MoveState.TestMove;
                        }
                    }
                    break;
                case MoveState.TestMove:
                    {
                        if (m_obj3D.OnMoving())//预移动成功
                        {
                            CurState = MoveState.Moving;
                        }
                    }
                    break;
                case MoveState.Moving:
                    {
                        m_obj3D.OnMoving();
                    }
                    break;
                case MoveState.EndMove:
                    {
                        // Because the state is reset before OnMoveEnd runs, a StartMove made from
                        // inside that callback is accepted.
                        CurState = MoveState.Still;
                        m_obj3D.OnMoveEnd();
                    }
                    break;
                default:
                    break;
            }
        }

    }
}
