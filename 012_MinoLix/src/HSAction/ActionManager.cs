/*
 * Keeps undo and redo history for undoable actions, with one shared manager per enum value,
 * created the first time Get asks for it. Begin<T> builds an action and holds it as pending. End
 * then either commits it or discards it with OnDiscard. Committing pushes the action onto the undo
 * stack, clears the redo stack and appends it to a separate list of committed actions. Undo moves
 * the top action to the redo stack and calls its Undo, and Redo does the reverse. Instance methods
 * take a lock on the manager itself.
 */
using System;
using System.Collections.Generic;
using MinoLix.Core.IO;

namespace MinoLix.HSAction
{
    public class ActionManager
    {
        /// <summary>
        /// Keys compare by enum type as well as value, so two enums with the same number still get
        /// separate managers.
        /// </summary>
        public static ActionManager Get(Enum eType)
        {
            if (!m_ActionManagers.ContainsKey(eType))
            {
                m_ActionManagers[eType] = new ActionManager();
            }
            return m_ActionManagers[eType];
        }

        private static Dictionary<Enum, ActionManager> m_ActionManagers = new Dictionary<Enum, ActionManager>();

        private Stack<ActionBase> m_UndoActions = new Stack<ActionBase>();
        private Stack<ActionBase> m_RedoActions = new Stack<ActionBase>();
        /// <summary>
        /// The action between Begin and End; a second Begin replaces it without calling OnDiscard
        /// on the first.
        /// </summary>
        private ActionBase m_CurrentNotAdded;
        /// <summary>
        /// Committed actions in commit order; Undo and Redo leave it alone, and only DoTheFirstUndo
        /// and ClearUndoList empty it.
        /// </summary>
        private List<ActionBase> m_lstUndoAtions = new List<ActionBase>();

        public ActionManager() {}

        /// <summary>
        /// Gives the pending action if it is a T, otherwise null.
        /// </summary>
        public T Get<T>() where T : ActionBase
        {
            lock(this)
            {
                return m_CurrentNotAdded as T;
            }
        }

        /// <summary>
        /// If the constructor or OnInstantiate throws, the error is logged and pending becomes
        /// null, so a later End does nothing.
        /// </summary>
        public T Begin<T>(object obj, params object[] args) where T : ActionBase, new()
        {
            T action = null;
            try
            {
                action = new T();
                action.OnInstantiate(obj, args);
            }
            catch(Exception e)
            { 
                action = null;
                StaticLogger.Error(e.Message + " : " + e.StackTrace);
            }

            lock(this)
            {
                m_CurrentNotAdded = action as ActionBase;
            }

            return action;
        }

        /// <summary>
        /// Execute is never called on this path: bDiscard false commits the pending action as it
        /// is, and true calls OnDiscard.
        /// </summary>
        public void End(bool bDiscard, System.Action callback = null)
        {
            lock(this)
            {
                if (m_CurrentNotAdded == null)
                {
                    return;
                }

                if(bDiscard == false)
                {
                    // A new commit invalidates the redo history; passing false makes OnClear run
                    // from the bottom of the redo stack upward.
                    ClearActions(m_RedoActions, false);
                    
                    // Exceptions from OnEnd are swallowed and the action is still pushed.
                    try{ m_CurrentNotAdded.OnEnd(); }
                    catch {}

                    m_UndoActions.Push(m_CurrentNotAdded);
                    m_lstUndoAtions.Add(m_CurrentNotAdded);
                }
                else
                {
                    try{ m_CurrentNotAdded.OnDiscard(); }
                    catch {}
                }

                m_CurrentNotAdded = null;
                try
                {
                    if(callback != null)
                    {
                        callback();
                    }
                }
                catch {}
            }
        }

        /// <summary>
        /// Execute decides the outcome here: true commits the pending action, while false discards
        /// it.
        /// </summary>
        public void End(System.Action callback = null)
        {
            lock(this)
            {
                if (m_CurrentNotAdded == null) return;

                if(m_CurrentNotAdded.Execute() == true)
                {
                    ClearActions(m_RedoActions, false);

                    try{ m_CurrentNotAdded.OnEnd(); }
                    catch {}

                    m_UndoActions.Push(m_CurrentNotAdded);
                    m_lstUndoAtions.Add(m_CurrentNotAdded);
                }
                else
                {
                    try { m_CurrentNotAdded.OnDiscard(); }
                    catch {}
                }

                m_CurrentNotAdded = null;
                try
                {
                    if (callback != null)
                    {
                        callback();
                    }
                }
                catch {}
            }
        }

        /// <summary>
        /// Works on the given action instead of the pending one, and leaves the pending action
        /// untouched.
        /// </summary>
        public void End(ActionBase action, System.Action callback)
        {
            lock(this)
            {
                if (action == null) return;

                if (action.Execute() == true)
                {
                    ClearActions(m_RedoActions, false);


                    try{ action.OnEnd(); }
                    catch {}

                    m_UndoActions.Push(action);
                    m_lstUndoAtions.Add(action);
                }
                else
                {
                    try{ action.OnDiscard(); }
                    catch {}
                }

                try
                {
                    if (callback != null) callback();
                }
                catch {}
            }
        }

        //! Undo
        public void Undo(System.Action callback = null)
        {
            // Popping an empty stack throws InvalidOperationException, which is logged, so Undo
            // with nothing to undo only logs and runs the callback; the action reaches the redo
            // stack before its Undo runs, so it stays there even if Undo throws.
            lock(this)
            {
                try
                {
                    var action = m_UndoActions.Pop();
                    if (action != null)
                    {
                        m_RedoActions.Push(action);
                        action.Undo();
                    }
                }
                catch (Exception e)
                {
                    StaticLogger.Error(e.Message + " : " + e.StackTrace);
                }
                finally
                {
                    if(callback != null)
                    {
                        try{ callback(); }catch {}
                    }
                }
            }
        }

        //! Redo
        public void Redo(System.Action callback = null)
        {
            lock(this)
            {
                try
                {
                    // With an empty redo stack the exception is swallowed without logging, and the
                    // callback still runs.
                    var action = m_RedoActions.Pop();
                    if (action != null)
                    {
                        m_UndoActions.Push(action);
                        action.Redo();
                    }
                }
                catch
                {
                }
                finally
                {
                    if (callback != null)
                    {
                        try{ callback(); }catch {}
                    }
                }
            }
        }

        //! ALL Undo
        public void DoTheFirstUndo(System.Action callback = null)
        {
            // Only the first committed action's Undo runs, then the list is cleared while both
            // stacks stay unchanged; for example, after committing A, B and C, only A.Undo is
            // called.
            lock(this)
            {
                try
                {
                    if (m_lstUndoAtions.Count > 0)
                    {
                        m_lstUndoAtions[0].Undo();
                        m_lstUndoAtions.Clear();
                    }
                }
                catch (Exception e)
                {
                    StaticLogger.Error(e.Message + " : " + e.StackTrace);
                }
                finally
                {
                    if(callback != null)
                    {
                        try{ callback(); }catch {}
                    }
                }
            }
        }

        public void ClearUndoList()
        {
            lock(this) {
                m_lstUndoAtions.Clear();
            }
        }

        /// <summary>
        /// The pending action is dropped without OnDiscard, and m_lstUndoAtions is not cleared;
        /// unlike the other methods, an exception from this callback is not caught.
        /// </summary>
        public void Clear(System.Action callback = null)
        {
            lock(this)
            {
                m_CurrentNotAdded = null;
                ClearActions(m_UndoActions);
                ClearActions(m_RedoActions);

                if(callback != null)
                {
                    callback();
                }
            }
        }

        /// <summary>
        /// All entries are popped first, then OnClear runs on each non-null one; for example, after
        /// pushing A then B, the list holds [B, A], so bOrder true calls B then A and false calls A
        /// then B.
        /// </summary>
        private void ClearActions(Stack<ActionBase> actions, bool bOrder = true)
        {
            List<ActionBase> lstActions = new List<ActionBase>();
            while (actions.Count > 0)
            {
                var action = actions.Pop();
                lstActions.Add(action);
            }

            if(bOrder)
            {
                for (int i = 0; i < lstActions.Count; ++i)
                {
                    if (lstActions[i] != null)
                    {
                        lstActions[i].OnClear();
                    }
                }
            }
            else
            {
                for (int i = lstActions.Count - 1; i >= 0; --i)
                {
                    if (lstActions[i] != null)
                    {
                        lstActions[i].OnClear();
                    }
                }
            }

            lstActions.Clear();
        }

        /// <summary>
        /// Counts only the undo stack and ignores m_lstUndoAtions and the pending action.
        /// </summary>
        public int UndoCount
        {
            get
            {
                lock(this)
                {
                    return m_UndoActions.Count;
                }
            }
        }

        public int RedoCount
        {
            get
            {
                lock(this)
                {
                    return m_RedoActions.Count;
                }
            }
        }
    }
}
