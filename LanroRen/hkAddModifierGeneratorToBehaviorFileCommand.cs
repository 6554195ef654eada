/*
 * Implements the graph-view background command that asks the user for a modifier generator type,
 * creates it at the clicked coordinates and selects it. If the new node's first child is a custom
 * modifier, that child is selected too.
 */
namespace LanroRen
{
	/// <summary>
	/// Relative to a background click in GraphViewer and clicking menu item
	/// </summary>
	[hkToolTip("Adds a new modifier generator to the current behavior file.\r\nEnabled when you right-click on the background in the Graph View.")]
	public class hkAddModifierGeneratorToBehaviorFileCommand : hkAddNodeToBehaviorFileCommand
	{
		public hkAddModifierGeneratorToBehaviorFileCommand(hkRefFile refFile, float nodeX, float nodeY)
			: base(refFile, nodeX, nodeY)
		{
		}

		public override string Name { get { return "Add Modifier Generator..."; } }

		public override void Execute()
		{
			hkModifierGenerator newMG = hkSelectObjectsForm.CreateUserChosenModifierGenerator(typeof(hkModifierGenerator),
				m_refFiles[0], null, null, null, m_nodeX, m_nodeY);
			if (newMG != null)
			{
				// The stored click coordinates are assigned again after creation, so the node sits
				// at the point held by this command.
				newMG.X = m_nodeX;
				newMG.Y = m_nodeY;
				hkDataStore.Selection.SelectChild(newMG);
				// Only a first child of type hkCustomModifier is kept; any other type yields null
				// and is skipped.
				hkBaseNode childModifier = newMG.ChildModifier.QuickDeref(0) as hkCustomModifier;
				if (childModifier != null)
				{
					hkDataStore.Selection.SelectChild(childModifier);
				}
			}
		}
	}
}
