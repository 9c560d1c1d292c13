/*
 * Base for undoable actions where every hook is an empty virtual and Execute returns true, so
 * subclasses override only what they need.
 */
namespace MinoLix.HSAction
{
    public class ActionBase
    {
        public virtual void OnInstantiate(object obj, params object[] args) { }

        public virtual void OnEnd() { }

        public virtual void OnDiscard() { }
        //! Undo

        public virtual void Undo() { }

        //! Redo
        public virtual void Redo() { }

        public virtual bool Execute() { return true; }

        public virtual void OnClear()  { }
    }
}
