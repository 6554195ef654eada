using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using hkManagedDataModel;

namespace LanroRen
{
    /// <summary>
    /// The behavior data model: the project's folders and files, and the operations the commands
    /// run on nodes. Messages sent: ObjectsAdded (the new nodes), ObjectsDeleted (the deleted
    /// node), DataChanged (the node and the member that changed).
    /// </summary>
    public static partial class hkDataStore
    {
        private static readonly hkRefDirectory s_animations = new hkRefDirectory("Animations");
        private static readonly hkRefDirectory s_behaviors = new hkRefDirectory("Behaviors");
        private static readonly hkRefDirectory s_characters = new hkRefDirectory("Characters");
        private static readonly hkRefDirectory s_characterAssets = new hkRefDirectory("CharacterAssets");
        private static readonly hkRefDirectory s_terrains = new hkRefDirectory("Terrain");
        private static readonly hkRefDirectory s_scripts = new hkRefDirectory("Scripts");
        private static readonly hkRefDirectory s_exports = new hkRefDirectory("Exports");
        private static readonly hkRefDirectory s_root = Folder(string.Empty, s_animations, s_behaviors, s_characters, s_characterAssets, s_terrains, s_scripts, s_exports);
        private static readonly hkToolEnvironment s_toolEnvironment = new hkToolEnvironment();
        private static readonly Dictionary<hkBaseNode, hkBaseNode> s_completedNodes = new Dictionary<hkBaseNode, hkBaseNode>();
        // Nodes made by CreateObject that FixGraphOnNewNodesAdded has not finished yet.
        private static readonly List<hkBaseNode> s_newNodes = new List<hkBaseNode>();

        private static hkRefDirectory Folder(string name, params hkRefDirectory[] children)
        {
            hkRefDirectory folder = new hkRefDirectory(name);
            folder.ChildDirectories.AddRange(children);
            return folder;
        }

        /// <summary>
        /// The project folder, holding the seven asset folders.
        /// </summary>
        public static hkRefDirectory Root
        {
            get { return s_root; }
        }

        public static hkRefDirectory Animations
        {
            get { return s_animations; }
        }

        public static hkRefDirectory Behaviors
        {
            get { return s_behaviors; }
        }

        public static hkRefDirectory Characters
        {
            get { return s_characters; }
        }

        public static hkRefDirectory CharacterAssets
        {
            get { return s_characterAssets; }
        }

        public static hkRefDirectory Terrains
        {
            get { return s_terrains; }
        }

        public static hkRefDirectory Scripts
        {
            get { return s_scripts; }
        }

        public static hkRefDirectory Exports
        {
            get { return s_exports; }
        }

        public static hkToolEnvironment ToolEnvironment
        {
            get { return s_toolEnvironment; }
        }

        public static hkCharacter CurrentCharacter { get; set; }

        /// <summary>
        /// Whether new transitions get a new event instead of asking for one.
        /// </summary>
        public static bool AutoCreateEvents { get; set; }

        /// <summary>
        /// The duration in seconds offered for new transitions.
        /// </summary>
        public static float DefaultTransitionDuration { get; set; }

        /// <summary>
        /// The remote debugger's front end, once the main window has made it (hkDebuggerHost).
        /// </summary>
        public static hkVdbFrontEnd VdbFrontEnd { get; set; }

        /// <summary>
        /// True while the remote debugger's front end simulates.
        /// </summary>
        public static bool IsSimulating
        {
            get { return VdbFrontEnd != null && VdbFrontEnd.PlaybackController.IsSimulating(); }
        }

        /// <summary>
        /// Nodes that FixGraphOnNewNodesAdded no longer counts as new.
        /// </summary>
        public static Dictionary<hkBaseNode, hkBaseNode> CompletedNodes
        {
            get { return s_completedNodes; }
        }

        public static hkBaseNode CreateObject(hkClassEnum classType, hkRefFile file, int size)
        {
            Type type = hkBaseNode.TypeOf(classType);
            return type == null ? null : CreateObject(type, file, size);
        }

        /// <summary>
        /// Makes a node of the type in the file (none when null), drawn at the size if it is drawn
        /// in a graph, named after its class and unique among the file's nodes of its class.
        /// </summary>
        public static hkBaseNode CreateObject(Type type, hkRefFile file, int size)
        {
            hkBaseNode node = (hkBaseNode)Activator.CreateInstance(type);
            hkPositionedBaseNode positioned = node as hkPositionedBaseNode;
            if (positioned != null)
            {
                positioned.NodeSize = size;
            }
            if (file != null)
            {
                file.AddItem(node);
            }
            node.Name = ForceUniqueObjectName(node, file, type, type.Name.StartsWith("hk") ? type.Name.Substring(2) : type.Name, false);
            s_newNodes.Add(node);
            return node;
        }

        /// <summary>
        /// Makes a clip in the file for each animation, named after it.
        /// </summary>
        public static hkClip[] CreateClips(hkRefFile file, hkAnimation[] animations)
        {
            hkClip[] clips = new hkClip[animations.Length];
            for (int i = 0; i < animations.Length; i++)
            {
                clips[i] = (hkClip)CreateObject(typeof(hkClip), file, (int)hkPositionedBaseNode.Size.MEDIUM);
                clips[i].Name = ForceUniqueObjectName(clips[i], file, typeof(hkClip), animations[i].Name, false);
                clips[i].AssignAnimation(animations[i]);
            }
            return clips;
        }

        /// <summary>
        /// Deletes the node: out of every list that uses it (a state's transitions go with it), with
        /// its own references, and out of its file.
        /// </summary>
        public static void DeleteObject(hkBaseNode node)
        {
            hkState state = node as hkState;
            if (state != null)
            {
                foreach (hkTransition transition in state.TransitionsIn.DerefAll().Concat(state.TransitionsOut.DerefAll()).Distinct().ToArray())
                {
                    DeleteObject(transition);
                }
            }
            node.Unlink();
            hkRefFile file = node.ParentFile.QuickDeref(0);
            if (file != null)
            {
                file.RemoveItem(node);
            }
            s_completedNodes.Remove(node);
            s_newNodes.Remove(node);
            if (CurrentCharacter == node)
            {
                CurrentCharacter = null;
            }
            hkMessagePump.Send(null, "ObjectsDeleted", node, null, null);
        }

        /// <summary>
        /// Removes one use of node by parent; a node left unused, or with no parent given and none
        /// left, is deleted.
        /// </summary>
        public static void RemoveThisUse(hkBaseNode node, hkBaseNode parent)
        {
            if (node == null)
            {
                return;
            }
            hkRefList list = hkRefUtils.FindUse(parent, node);
            if (list != null)
            {
                list.RemoveRef(node.ParentNodes);
                DataChanged(parent, null);
            }
            if (node.ParentNodes.RefCount == 0)
            {
                DeleteObject(node);
            }
        }

        /// <summary>
        /// Removes the use of each selected node by the node above the selection.
        /// </summary>
        public static void RemoveThisUseForSelectedObjects()
        {
            hkBaseNode parent = SelectionTrace.QuickDeref(0);
            foreach (hkBaseNode node in Selections.DerefAll())
            {
                RemoveThisUse(node, parent);
            }
        }

        /// <summary>
        /// name if NameUnique, else name followed by the first number that makes it unique.
        /// </summary>
        public static string ForceUniqueObjectName(hkBaseNode node, hkRefFile file, Type type, string name, bool loosely)
        {
            string unique = name;
            for (int i = 1; !NameUnique(node, file, type, unique, loosely, false); i++)
            {
                unique = name + i;
            }
            return unique;
        }

        /// <summary>
        /// Whether no node of the file but node itself, of the type (or, loosely, derived from it),
        /// has the name.
        /// </summary>
        public static bool NameUnique(object node, hkRefFile file, Type type, string name, bool loosely, bool ignoreCase)
        {
            if (file == null)
            {
                return true;
            }
            StringComparison comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            List<hkIRefFileItem> items = loosely ? file.LooselyEnumItems(type, null, 0, -1) : file.EnumItems(type, null, 0, -1);
            return !items.Any(item => item != node && string.Equals(((hkRefFileItemBase)item).Name, name, comparison));
        }

        /// <summary>
        /// Adds node, if of the type, and every node below it of the type to nodes; with
        /// followReferences, also those below the root state machines of referenced behavior files.
        /// </summary>
        public static void GetAllChildrenOfType(hkBaseNode node, Type type, List<hkBaseNode> nodes, bool followReferences)
        {
            CollectChildren(node, type, nodes, followReferences, new HashSet<hkBaseNode>());
        }

        private static void CollectChildren(hkBaseNode node, Type type, List<hkBaseNode> nodes, bool followReferences, HashSet<hkBaseNode> seen)
        {
            if (node == null || !seen.Add(node))
            {
                return;
            }
            if (type.IsInstanceOfType(node))
            {
                nodes.Add(node);
            }
            foreach (hkBaseNode child in node.GetChildren())
            {
                CollectChildren(child, type, nodes, followReferences, seen);
            }
            hkBehaviorFileReference reference = node as hkBehaviorFileReference;
            if (followReferences && reference != null && reference.BehaviorFile.QuickDeref(0) != null)
            {
                CollectChildren(reference.BehaviorFile.QuickDeref(0).EnumItems(null, null, 1, 1).FirstOrDefault() as hkBaseNode, type, nodes, true, seen);
            }
        }

        /// <summary>
        /// The targets whose node is node itself or above it: used below node, each would make a cycle.
        /// </summary>
        public static List<hkIRefBase> GetCircularDependencies(hkBaseNode node, List<hkIRefBase> targets)
        {
            List<hkIRefBase> circular = new List<hkIRefBase>();
            foreach (hkIRefBase target in targets)
            {
                List<hkBaseNode> below = new List<hkBaseNode>();
                GetAllChildrenOfType(target.OwnerObj as hkBaseNode, typeof(hkBaseNode), below, false);
                if (below.Contains(node))
                {
                    circular.Add(target);
                }
            }
            return circular;
        }

        /// <summary>
        /// Finishes the nodes made since the last call in the file (in every file when null):
        /// counts them as completed and sends ObjectsAdded with them. Compiling the changed graph
        /// for the runtime (for the shared children too when fixAllChildren) is the engine's.
        /// </summary>
        public static void FixGraphOnNewNodesAdded(bool fixAllChildren, hkRefFile file)
        {
            s_newNodes.RemoveAll(node => s_completedNodes.ContainsKey(node));
            hkBaseNode[] added = s_newNodes.Where(node => file == null || node.ParentFile.QuickDeref(0) == file).ToArray();
            foreach (hkBaseNode node in added)
            {
                s_newNodes.Remove(node);
                s_completedNodes[node] = node;
            }
            if (added.Length > 0)
            {
                hkMessagePump.Send(null, "ObjectsAdded", added, null, null);
            }
        }

        public static void SendObjectsAddedMessage(hkBaseNode node, bool select)
        {
            hkMessagePump.Send(null, "ObjectsAdded", new hkBaseNode[] { node }, select, null);
        }

        /// <summary>
        /// Marks the node's file changed and tells the views which member of the node changed.
        /// </summary>
        public static void DataChanged(hkBaseNode node, string member)
        {
            if (node != null)
            {
                node.MarkDirty();
            }
            hkMessagePump.Send(null, "DataChanged", node, member, null);
        }

        /// <summary>
        /// Compiling the graph for the runtime is the engine's; there is nothing to start here.
        /// </summary>
        public static void RebuildStarted()
        {
        }

        /// <summary>
        /// Compiling the graph for the runtime is the engine's; there is nothing to end here.
        /// </summary>
        public static void RebuildEnded()
        {
        }

        /// <summary>
        /// Passing a changed value to a running simulation is the engine's; there is none here.
        /// </summary>
        public static void OnNodePropertyChanged(hkIRebuild node, string propertyName, object value)
        {
        }

        /// <summary>
        /// Logs a warning for each node of the project that the runtime would not take. There is no
        /// game server to notify here.
        /// </summary>
        public static void OuputValidityToLogAndNotifyServer()
        {
            foreach (hkIValidCLI node in AllFiles().SelectMany(file => file.Items).OfType<hkIValidCLI>())
            {
                string invalid = node.ComputeInvalidCLIString();
                if (invalid != null)
                {
                    Log.AddWarning(invalid);
                }
            }
        }

        public static void PrintTimeElapsed(DateTime startTime)
        {
            Log.AddMessage("Done in " + (int)(DateTime.Now - startTime).TotalMilliseconds + " ms.");
        }

        /// <summary>
        /// The character of the character file with the name (with its extension), or null.
        /// </summary>
        public static hkCharacter FindCharacterByName(string name)
        {
            return AllCharacters().FirstOrDefault(character => character.GetRefFile().ItemName == name);
        }

        public static hkCharacter FindCharacterByDebugId(ulong debugId)
        {
            return AllCharacters().FirstOrDefault(character => character.DebugId == debugId);
        }

        private static IEnumerable<hkCharacter> AllCharacters()
        {
            List<hkRefFile> files = new List<hkRefFile>();
            s_characters.EnumerateFiles(files);
            return files.SelectMany(file => file.EnumItems(typeof(hkCharacter))).Cast<hkCharacter>();
        }

        /// <summary>
        /// The project's file at the path, or null.
        /// </summary>
        internal static hkRefFile FindFile(string path)
        {
            return AllFiles().FirstOrDefault(file => file.LongFilename == path || SamePath(file.LongFilename, path));
        }

        private static bool SamePath(string a, string b)
        {
            return Path.IsPathRooted(a) && Path.IsPathRooted(b) && Path.GetFullPath(a) == Path.GetFullPath(b);
        }

        /// <summary>
        /// Makes the references of the project's files to files that have been read since.
        /// </summary>
        internal static void ResolvePendingReferences()
        {
            AllFiles().ForEach(file => file.ResolvePendingReferences());
        }
    }
}
