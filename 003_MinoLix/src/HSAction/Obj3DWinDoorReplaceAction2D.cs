/*
 * Adds a 2D refresh to window and door replacement. After the base Execute succeeds, or after Undo
 * or Redo when the matching old or new drag info exists, the instance is rebuilt from its drag
 * info through UpdateWithDragInfo.
 */
namespace MinoLix.HSAction
{
    public class Obj3DWinDoorReplaceAction2D : Obj3DWinDoorReplaceAction
    {
        public override void Undo()
        {
            base.Undo();

            if (m_OldDragInfo != null)
                OnReplaceModel();

        }

        public override bool Execute()
        {
            bool bRet = base.Execute();

            if (bRet)
                OnReplaceModel();

            return bRet;
        }

        public override void Redo()
        {
            base.Redo();

            if (m_NewDragInfo != null)
                OnReplaceModel();
        }

        private void OnReplaceModel()
        {
            m_Instance.UpdateWithDragInfo();
        }
    }
}
