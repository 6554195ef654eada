using System.Collections.Generic;

namespace LanroRen
{
    public static partial class hkDataStore
    {
        /// <summary>
        /// Undoes the latest count steps of hkUndoSystem (as many as there are), restoring the files
        /// they changed, and tells the views that the project and the selection changed.
        /// </summary>
        public static void DoUndo(int count)
        {
            RestoreSteps(hkUndoSystem.UndoStack, hkUndoSystem.RedoStack, count, false);
        }

        /// <summary>
        /// Redoes the latest count undone steps, as DoUndo undoes them.
        /// </summary>
        public static void DoRedo(int count)
        {
            RestoreSteps(hkUndoSystem.RedoStack, hkUndoSystem.UndoStack, count, true);
        }

        private static void RestoreSteps(Stack<hkUndoSystem.UndoStep> from, Stack<hkUndoSystem.UndoStep> to, int count, bool redo)
        {
            for (int i = 0; i < count && from.Count > 0; i++)
            {
                hkUndoSystem.UndoStep step = from.Pop();
                step.Restore(redo);
                to.Push(step);
            }
            hkMessagePump.Send(null, "ProjectChange");
            hkMessagePump.Send(null, "SelectionChange");
        }
    }
}
