using System;
using System.Collections.Generic;
using System.Linq;
using hkManagedDataModel;

namespace LanroRen
{
    /// <summary>
    /// Records undo steps as the text of the project's files before and after them. The outermost
    /// BeginGroup takes the text of every file of the project, the outermost EndGroup takes it again
    /// and records one step with the files that changed (none when nothing changed). While a
    /// DisableUndoSystem is alive nothing is recorded. hkDataStore.DoUndo and DoRedo walk the steps.
    /// </summary>
    public static class hkUndoSystem
    {
        private static readonly Stack<UndoStep> s_undoStack = new Stack<UndoStep>();
        private static readonly Stack<UndoStep> s_redoStack = new Stack<UndoStep>();
        private static Dictionary<hkRefFile, FileText> s_before;
        private static int s_depth;
        private static int s_disabled;

        /// <summary>
        /// The steps that can be undone, the latest on top.
        /// </summary>
        public static Stack<UndoStep> UndoStack
        {
            get { return s_undoStack; }
        }

        /// <summary>
        /// The undone steps that can be redone, the latest undone on top.
        /// </summary>
        public static Stack<UndoStep> RedoStack
        {
            get { return s_redoStack; }
        }

        public static void BeginGroup(string text)
        {
            if (s_depth++ == 0 && s_disabled == 0)
            {
                s_before = TakeSnapshot();
            }
        }

        public static void EndGroup(string text)
        {
            EndGroup(text, true);
        }

        /// <summary>
        /// Ends a group; the outermost records the step. withoutRebuild is false after a command that
        /// asks for the graph to be compiled again for the runtime, which is the engine's job: the
        /// step is recorded all the same.
        /// </summary>
        public static void EndGroup(string text, bool withoutRebuild)
        {
            if (s_depth == 0 || --s_depth > 0 || s_disabled > 0)
            {
                return;
            }
            Dictionary<hkRefFile, FileText> after = TakeSnapshot();
            List<FileText> changed = new List<FileText>();
            foreach (hkRefFile file in s_before.Keys.Union(after.Keys))
            {
                FileText before = s_before.ContainsKey(file) ? s_before[file] : new FileText(file, after[file].Folder, null);
                string afterText = after.ContainsKey(file) ? after[file].Before : null;
                if (before.Before != afterText)
                {
                    before.After = afterText;
                    changed.Add(before);
                }
            }
            s_before = null;
            if (changed.Count > 0)
            {
                s_undoStack.Push(new UndoStep(text, changed));
                s_redoStack.Clear();
            }
        }

        public static List<string> GetUndoCommentStrings(int count)
        {
            return s_undoStack.Take(count).Select(step => step.Comment).ToList();
        }

        public static List<string> GetRedoCommentStrings(int count)
        {
            return s_redoStack.Take(count).Select(step => step.Comment).ToList();
        }

        /// <summary>
        /// Forgets every step, after the files were changed from outside the tool.
        /// </summary>
        public static void Flush()
        {
            s_undoStack.Clear();
            s_redoStack.Clear();
        }

        private static Dictionary<hkRefFile, FileText> TakeSnapshot()
        {
            Dictionary<hkRefFile, FileText> snapshot = new Dictionary<hkRefFile, FileText>();
            TakeSnapshot(hkDataStore.Root, snapshot);
            return snapshot;
        }

        private static void TakeSnapshot(hkRefDirectory folder, Dictionary<hkRefFile, FileText> snapshot)
        {
            foreach (hkRefFile file in folder.ChildFiles.SafeDerefAllToList())
            {
                snapshot[file] = new FileText(file, folder, file.WriteToString());
            }
            folder.ChildDirectories.ForEach(child => TakeSnapshot(child, snapshot));
        }

        /// <summary>
        /// One undo step: its comment and the text of each file it changed.
        /// </summary>
        public class UndoStep
        {
            internal UndoStep(string comment, List<FileText> files)
            {
                Comment = comment;
                Files = files;
            }

            public string Comment { get; private set; }

            internal List<FileText> Files { get; private set; }

            /// <summary>
            /// Restores the files as they were before the step (after it when redo): a file the
            /// step added or removed leaves or joins its folder again.
            /// </summary>
            internal void Restore(bool redo)
            {
                foreach (FileText text in Files)
                {
                    string content = redo ? text.After : text.Before;
                    bool inFolder = text.Folder.ChildFiles.ContainsRef(text.File.RefEntryPoint);
                    if (content == null)
                    {
                        text.Folder.ChildFiles.RemoveRef(text.File.RefEntryPoint);
                    }
                    else if (!inFolder)
                    {
                        text.Folder.ChildFiles.AddRef(text.File.RefEntryPoint);
                    }
                }
                foreach (FileText text in Files.Where(text => (redo ? text.After : text.Before) != null))
                {
                    text.File.ReadFromString(redo ? text.After : text.Before);
                }
            }
        }

        /// <summary>
        /// A file, its folder, and its text before and after a step (null where it was not in the project).
        /// </summary>
        internal class FileText
        {
            public FileText(hkRefFile file, hkRefDirectory folder, string before)
            {
                File = file;
                Folder = folder;
                Before = before;
            }

            public hkRefFile File;
            public hkRefDirectory Folder;
            public string Before;
            public string After;
        }

        /// <summary>
        /// While one is alive, no undo step is recorded. A group still open when the last one ends
        /// starts again from the files as they are then, since what was done meanwhile can't be undone.
        /// </summary>
        public class DisableUndoSystem : IDisposable
        {
            public DisableUndoSystem()
            {
                s_disabled++;
            }

            public void Dispose()
            {
                if (--s_disabled == 0 && s_depth > 0)
                {
                    s_before = TakeSnapshot();
                }
            }
        }
    }
}
