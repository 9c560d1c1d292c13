/*
 * Queues shadow on/off requests per shadow type and applies them to House on Tick. UpdateShadow
 * stores the latest command for its type and raises a flag. Tick, under the same lock, applies the
 * stored Furniture and WinDoor commands and clears the flag, so several requests between ticks
 * collapse into the last one for each type. IsShowShadow answers from the stored commands.
 */
using System.Collections.Generic;
using MinoLix.Core;
using MinoLix.Game.HouseManager;

namespace MinoLix.Main
{
    /// <summary>
    /// Request to show or hide one shadow type; the constructor makes it dirty and shown by
    /// default.
    /// </summary>
    public struct ShadowCommand
    {
        public ShadowType eType;
        public bool bShow;
        public bool bDirty;

        public ShadowCommand(ShadowType type, bool show = true)
        {
            eType = type;
            bShow = show;
            bDirty = true;
        }
    }

    class ShadowManager : TSingleton<ShadowManager>
    {
        private Dictionary<ShadowType, ShadowCommand> m_UpdateCommand = new Dictionary<ShadowType, ShadowCommand>();
        bool m_bUpdateShadow;

        public void UpdateShadow(ShadowCommand command)
        {
            lock (this)
            {
                // Forced dirty so a command built without the constructor, whose bDirty defaults
                // to false, is still applied.
                command.bDirty = true;
                m_UpdateCommand[command.eType] = command;
                m_bUpdateShadow = true;
            }
        }

        public bool IsShowShadow(ShadowType eType)
        {
            ShadowCommand command;
            // A type with no command counts as shown; e.g. after UpdateShadow(new
            // ShadowCommand(ShadowType.Furniture, false)), Furniture reads false.
            return !m_UpdateCommand.TryGetValue(eType, out command) || command.bShow;
        }

        public void Tick()
        {
            lock (this)
            {
                if (m_bUpdateShadow)
                {
                    ShadowCommand command;
                    // Tick applies only Furniture and WinDoor; commands for other types are stored
                    // and seen by IsShowShadow but not applied here.
                    if (m_UpdateCommand.TryGetValue(ShadowType.Furniture, out command))
                    {
                        if (command.bDirty)
                        {
                            TSingleton<House>.Instance().EnableFurnitureShadow(command.bShow);
                        }
                    }

                    if (m_UpdateCommand.TryGetValue(ShadowType.WinDoor, out command))
                    {
                        if (command.bDirty)
                        {
                            TSingleton<House>.Instance().EnableWinDoorShadow(command.bShow);
                        }
                    }

                    m_bUpdateShadow = false;
                }
            }
        }
    }
}
