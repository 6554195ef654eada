/*
 * Static helpers that attach new generator children to a node that can hold them. A node can
 * receive chosen clips directly, a state machine or blend built from chosen clips, or an existing
 * generator picked from the file. Each helper returns at once on a null node or file. Each one
 * that adds something then fixes up the graph.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace LanroRen
{
	class hkGeneratorCommandUtils
	{
		/// <summary>
		/// Launch the clip picker which allows the user to pick new clips that will
		/// become children of a given node
		/// </summary>
		/// <param name="baseNode">hkIHasGeneratorChildren node to add new clips to</param>
		/// <param name="parentFile">for adding any newly created clips</param>
		/// <param name="clips">Clips to be added. If null, open up the GUI to choose some</param>
		public static void AddClipsToNode(hkIHasGeneratorChildren baseNode, hkRefFile parentFile, hkClip[] clips)
		{
			if (baseNode == null || parentFile == null)
			{
				return;
			}

			if (clips == null)
			{
				clips = hkChooseAnimationForm.GetClipsFromUserChosenAnimations(parentFile);
			}

			// An empty array adds nothing and skips the graph fix-up.
			if (clips != null && clips.Length > 0)
			{
				foreach (hkClip clip in clips)
				{
					baseNode.AddNewChildGenerator(clip);
				}

				hkDataStore.FixGraphOnNewNodesAdded(true, parentFile);
			}
		}

		public static void AddStateMachineToNode(hkIHasGeneratorChildren baseNode, hkRefFile parentFile)
		{
			if (baseNode == null || parentFile == null)
			{
				return;
			}

			hkClip[] clips = hkChooseAnimationForm.GetClipsFromUserChosenAnimations(parentFile);

			// Only null from the chooser aborts. An empty array still creates and attaches a state
			// machine with no states.
			if (clips != null)
			{
				hkStateMachine subSM = hkDataStore.CreateObject(hkClassEnum.StateMachine, parentFile,
					(int)hkPositionedBaseNode.Size.MEDIUM) as hkStateMachine;

				for (int i = 0; i < clips.Length; ++i)
				{
					// Each state is placed at a cascading point derived from its index i.
					subSM.AddState(clips[i], hkScreenUtils.GetCascadingPointForGraphViewNode(i));
				}

				baseNode.AddNewChildGenerator(subSM);
				hkDataStore.FixGraphOnNewNodesAdded(true, parentFile);
			}
		}

		public static void AddBlendToNode(hkIHasGeneratorChildren baseNode, hkRefFile parentFile)
		{
			if (baseNode == null || parentFile == null)
			{
				return;
			}

			hkClip[] clips = hkChooseAnimationForm.GetClipsFromUserChosenAnimations(parentFile);

			// As in the state machine helper, an empty selection still yields an empty blend.
			if (clips != null)
			{
				hkBlend blend = hkDataStore.CreateObject(hkClassEnum.Blend, parentFile,
					(int)hkPositionedBaseNode.Size.MEDIUM) as hkBlend;
				foreach (hkClip clip in clips)
				{
					blend.AddNodeToBlend(clip);
				}

				baseNode.AddNewChildGenerator(blend);
				hkDataStore.FixGraphOnNewNodesAdded(true, parentFile);
			}
		}

		public static void AddOtherToNode(hkIHasGeneratorChildren baseNode, hkRefFile parentFile)
		{
			if (baseNode == null || parentFile == null)
			{
				return;
			}

			hkBaseNode node = null;

			hkSelectObjectsForm selectForm = new hkSelectObjectsForm("Select Node", false, false, true,
				hkClassEnum.Generator, parentFile);
			// All generator-like items in the file are listed as candidates and sorted.
			List<hkIRefFileItem> items = parentFile.LooselyEnumItems(typeof(hkIGeneratorCLI), "", 1, -1);
			items.Sort(new hkIRefFileItemComparer());
			hkSelectObjectsForm.AppendList(selectForm.TargetList, items);
			// Items that would form a cycle with baseNode are set as the form's ignore list.
			selectForm.IgnoreList = hkDataStore.GetCircularDependencies(baseNode as hkBaseNode, selectForm.TargetList);
			if (selectForm.ShowDialog() == DialogResult.OK)
			{
				// Only the first selected entry is used, and only if it is a generator.
				if (selectForm.NewSelectionTargets.Count > 0 &&
					selectForm.NewSelectionTargets[0] != null &&
					selectForm.NewSelectionTargets[0].OwnerObj is hkIGeneratorCLI)
				{
					node = selectForm.NewSelectionTargets[0].OwnerObj as hkBaseNode;
				}
			}
			selectForm.Dispose();

			if (node != null)
			{
				// The parent count is read before attaching. A generator with one parent gives 1 <
				// 2, which is true, so all recommended nodes are fixed up. A node with two or more
				// parents is not.
				bool fixAllRecommendedNodes = node.ParentNodes.RefCount < 2;
				baseNode.AddNewChildGenerator(node);
				hkDataStore.FixGraphOnNewNodesAdded(fixAllRecommendedNodes, parentFile);
			}
		}
	}
}
