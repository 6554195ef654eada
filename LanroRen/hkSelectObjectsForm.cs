using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace LanroRen
{
    /// <summary>
    /// Lets the user choose among the targets (nodes or files) less the ignored ones and, where
    /// allowed, a new object of the asked class, which is made in the file when chosen. With a unique
    /// copy chosen, each chosen node is replaced by a copy of it. The statics run the choices that
    /// the commands ask for.
    /// </summary>
    public class hkSelectObjectsForm : hkDialogForm
    {
        private List<hkIRefBase> m_targetList = new List<hkIRefBase>();
        private List<hkIRefBase> m_ignoreList = new List<hkIRefBase>();
        private List<hkIRefBase> m_newSelectionTargets = new List<hkIRefBase>();
        private hkRefFile m_file;
        // The type of the new object offered, or null.
        private Type m_newType;
        private bool m_allowUniqueCopy;
        private ListBox m_list;
        private CheckBox m_uniqueCopy;

        /// <summary>
        /// The constructor: allowNew offers a new object of the class, multipleChoice lets several
        /// entries be chosen, allowUniqueCopy offers to use copies of the chosen nodes.
        /// </summary>
        public hkSelectObjectsForm(string title, bool allowNew, bool multipleChoice, bool allowUniqueCopy, hkClassEnum classType, hkRefFile file)
            : base(title)
        {
            m_file = file;
            m_newType = allowNew ? (classType == hkClassEnum.Modifier ? typeof(hkCustomModifier) : hkBaseNode.TypeOf(classType)) : null;
            m_allowUniqueCopy = allowUniqueCopy;
            DisplayUsage = true;
            m_list = AddControl("m_list", new ListBox());
            m_list.Height = 260;
            m_list.SelectionMode = multipleChoice ? SelectionMode.MultiExtended : SelectionMode.One;
            m_uniqueCopy = AddControl("m_uniqueCopy", new CheckBox());
            m_uniqueCopy.Text = "Use a unique copy";
            AddOkCancel();
        }

        /// <summary>
        /// The objects offered.
        /// </summary>
        public List<hkIRefBase> TargetList
        {
            get { return m_targetList; }
        }

        /// <summary>
        /// Targets left out of the list.
        /// </summary>
        public List<hkIRefBase> IgnoreList
        {
            set { m_ignoreList = value ?? new List<hkIRefBase>(); }
        }

        /// <summary>
        /// What was chosen, after OK.
        /// </summary>
        public List<hkIRefBase> NewSelectionTargets
        {
            get { return m_newSelectionTargets; }
        }

        public bool DisableUniqueCopy { get; set; }

        /// <summary>
        /// Whether each node shows how many uses it has.
        /// </summary>
        public bool DisplayUsage { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            m_allowUniqueCopy &= !DisableUniqueCopy;
            m_uniqueCopy.Visible = m_allowUniqueCopy;
            if (m_newType != null)
            {
                m_list.Items.Add(new Entry(null, "(New " + m_newType.Name.Substring(2) + ")"));
            }
            foreach (hkIRefBase target in m_targetList.Where(target => !m_ignoreList.Contains(target)))
            {
                hkBaseNode node = target.OwnerObj as hkBaseNode;
                string text = node != null ? node.Name : ((hkRefFile)target.OwnerObj).ItemName;
                if (node != null && DisplayUsage)
                {
                    text += "  (uses: " + node.ParentNodes.RefCount + ")";
                }
                m_list.Items.Add(new Entry(target, text));
            }
            base.OnLoad(e);
        }

        protected override bool Accept()
        {
            foreach (Entry entry in m_list.SelectedItems)
            {
                hkIRefBase target = entry.Target;
                hkBaseNode node = target == null ? hkDataStore.CreateObject(m_newType, m_file, (int)hkPositionedBaseNode.Size.MEDIUM) : target.OwnerObj as hkBaseNode;
                if (target != null && node != null && m_allowUniqueCopy && m_uniqueCopy.Checked)
                {
                    hkBaseNode copy = hkDataStore.CreateObject(node.GetType(), node.GetRefFile(), (int)hkPositionedBaseNode.Size.MEDIUM);
                    hkRefFile.CopyValues(node, copy);
                    hkRefFile.CopyReferences(node, copy);
                    copy.Name = ForceUniqueName(copy, node.GetRefFile(), copy.GetType(), node.Name, false);
                    node = copy;
                }
                m_newSelectionTargets.Add(node != null ? node.RefEntryPoint : target);
            }
            return true;
        }

        /// <summary>
        /// Adds the entry point of each item to the targets.
        /// </summary>
        public static void AppendList(List<hkIRefBase> targets, List<hkIRefFileItem> items)
        {
            targets.AddRange(items.Select(item => (hkIRefBase)((hkBaseNode)item).RefEntryPoint));
        }

        /// <summary>
        /// Lets the user choose a node of the class (a new one of the type, or one of the file's),
        /// leaving out those that would make a cycle below parent, and makes it the child in list
        /// (when given). Null when cancelled or nothing was chosen.
        /// </summary>
        public static hkIRefBase PickSingleChild(hkRefFile file, hkBaseNode parent, string childName, hkRefList list, int expectedLength, hkClassEnum classType, Type type, bool unused)
        {
            Type candidateType = classType == hkClassEnum.Generator ? typeof(hkIGeneratorCLI) :
                classType == hkClassEnum.ModifierGeneratorChildModifierSelection ? typeof(hkIModifierCLI) : type;
            hkBaseNode node;
            if (Choose("Select " + childName, file, parent, Candidates(file, candidateType), type, false, out node) != DialogResult.OK || node == null)
            {
                return null;
            }
            if (list != null)
            {
                list.ClearAndAddRef(node.ParentNodes);
            }
            return node.RefEntryPoint;
        }

        /// <summary>
        /// As PickSingleChild in the parent's file; true when a child was assigned.
        /// </summary>
        public static bool PickAndAssignSingleChild(string parentName, hkBaseNode parent, string childName, hkRefList list, int expectedLength, hkClassEnum classType, Type type, bool unused)
        {
            return PickSingleChild(parent.GetRefFile(), parent, childName + " of " + parentName, list, expectedLength, classType, type, unused) != null;
        }

        /// <summary>
        /// Lets the user choose an event of the file or a new one. OK gives the event (null when
        /// none was chosen) and sets pickedNew when it is new; Cancel skips; Abort (offered when
        /// enableAbort) stops the caller.
        /// </summary>
        public static DialogResult GetUserChosenEvent(hkRefFile file, out hkEvent chosenEvent, ref bool pickedNew, bool enableAbort, string title)
        {
            List<hkIRefBase> events = Candidates(file, typeof(hkEvent));
            hkBaseNode node;
            DialogResult result = Choose(title, file, null, events, typeof(hkEvent), enableAbort, out node);
            chosenEvent = node as hkEvent;
            pickedNew = node != null && !events.Contains(node.RefEntryPoint);
            return result;
        }

        /// <summary>
        /// Lets the user choose the generator (one of targets, when null the file's, less those
        /// making a cycle below parent) and the modifier (a new custom modifier or one of the file's)
        /// of a new modifier generator at x, y, named name when given. Null when cancelled.
        /// </summary>
        public static hkModifierGenerator CreateUserChosenModifierGenerator(Type type, hkRefFile file, hkBaseNode parent, List<hkIRefBase> targets, string name, float x, float y)
        {
            hkBaseNode child;
            hkBaseNode modifier;
            if (Choose("Select Generator", file, parent, targets ?? Candidates(file, typeof(hkIGeneratorCLI)), null, false, out child) != DialogResult.OK ||
                Choose("Select Modifier", file, null, Candidates(file, typeof(hkIModifierCLI)), typeof(hkCustomModifier), false, out modifier) != DialogResult.OK)
            {
                return null;
            }
            hkModifierGenerator generator = (hkModifierGenerator)hkDataStore.CreateObject(type, file, (int)hkPositionedBaseNode.Size.MEDIUM);
            generator.X = x;
            generator.Y = y;
            if (name != null)
            {
                generator.Name = ForceUniqueName(generator, file, type, name, false);
            }
            if (child != null)
            {
                generator.ChildNode.AddRef(child.ParentNodes);
            }
            if (modifier != null)
            {
                generator.AssignModifier(modifier);
            }
            return generator;
        }

        /// <summary>
        /// Lets the user choose another behavior file of the project and makes a reference to it
        /// in file, named after it. Null when cancelled or nothing was chosen.
        /// </summary>
        public static hkBehaviorFileReference CreateUserChosenBehaviorFileReference(Type type, hkRefFile file, object unused)
        {
            List<hkRefFile> files = new List<hkRefFile>();
            hkDataStore.Behaviors.EnumerateFiles(files);
            files.Remove(file);
            files.Sort(new hkRefFileComparer());
            using (hkSelectObjectsForm form = new hkSelectObjectsForm("Select Behavior", false, false, false, hkClassEnum.Unknown, file))
            {
                form.TargetList.AddRange(files.Select(behavior => (hkIRefBase)behavior.RefEntryPoint));
                if (form.ShowDialog() != DialogResult.OK || form.NewSelectionTargets.Count == 0)
                {
                    return null;
                }
                hkRefFile chosen = (hkRefFile)form.NewSelectionTargets[0].OwnerObj;
                hkBehaviorFileReference reference = (hkBehaviorFileReference)hkDataStore.CreateObject(type, file, (int)hkPositionedBaseNode.Size.MEDIUM);
                reference.Name = ForceUniqueName(reference, file, type, chosen.ShortFilename, false);
                reference.BehaviorFile.AddRef(chosen.RefEntryPoint);
                return reference;
            }
        }

        /// <summary>
        /// Adds a state to the state machine for each clip made from the animations the user
        /// chooses; false when cancelled or none was chosen.
        /// </summary>
        public static bool AddUserChosenClipStatesToStateMachine(hkStateMachine stateMachine, hkRefFile file)
        {
            hkClip[] clips = hkChooseAnimationForm.GetClipsFromUserChosenAnimations(file);
            if (clips == null || clips.Length == 0)
            {
                return false;
            }
            foreach (hkClip clip in clips)
            {
                stateMachine.AddState(clip, System.Drawing.Point.Empty);
            }
            return true;
        }

        public static string ForceUniqueName(hkBaseNode node, hkRefFile file, Type type, string name, bool loosely)
        {
            return hkDataStore.ForceUniqueObjectName(node, file, type, name, loosely);
        }

        // The entry points of the file's nodes of the type, by name.
        private static List<hkIRefBase> Candidates(hkRefFile file, Type type)
        {
            List<hkIRefFileItem> items = file.LooselyEnumItems(type, null, 1, -1);
            items.Sort(new hkIRefFileItemComparer());
            List<hkIRefBase> targets = new List<hkIRefBase>();
            AppendList(targets, items);
            return targets;
        }

        // Shows a single choice among the targets and a new node of newType (when given), with an
        // Abort button when asked.
        private static DialogResult Choose(string title, hkRefFile file, hkBaseNode parent, List<hkIRefBase> targets, Type newType, bool enableAbort, out hkBaseNode chosen)
        {
            chosen = null;
            using (hkSelectObjectsForm form = new hkSelectObjectsForm(title, false, false, false, hkClassEnum.Unknown, file))
            {
                form.m_newType = newType;
                form.TargetList.AddRange(targets);
                if (parent != null)
                {
                    form.IgnoreList = hkDataStore.GetCircularDependencies(parent, targets);
                }
                if (enableAbort)
                {
                    form.AddButton("m_abortButton", "Abort", DialogResult.Abort);
                }
                DialogResult result = form.ShowDialog();
                if (result == DialogResult.OK && form.NewSelectionTargets.Count > 0)
                {
                    chosen = form.NewSelectionTargets[0].OwnerObj as hkBaseNode;
                }
                return result;
            }
        }

        private class Entry
        {
            public readonly hkIRefBase Target;
            private readonly string m_text;

            public Entry(hkIRefBase target, string text)
            {
                Target = target;
                m_text = text;
            }

            public override string ToString()
            {
                return m_text;
            }
        }
    }
}
