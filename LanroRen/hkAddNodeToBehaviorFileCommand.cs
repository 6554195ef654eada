/*
 * Abstract base for commands that add a node to a behavior file. It stores the graph-view
 * coordinates where the new node is to be placed.
 */
namespace LanroRen
{
	public abstract class hkAddNodeToBehaviorFileCommand : hkFileCommand
	{

		protected float m_nodeX;
		protected float m_nodeY;

		#region Public methods

		public hkAddNodeToBehaviorFileCommand(hkRefFile refFile, float nodeX, float nodeY) :
			base(refFile)
		{
			m_nodeX = nodeX;
			m_nodeY = nodeY;
		}

		#endregion

	}

}
