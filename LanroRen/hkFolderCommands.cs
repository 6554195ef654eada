using System;
using System.Collections.Generic;


namespace LanroRen
{
    /*--------------------------------------------------------------
    * hkRefreshFolderCommand
    *
    *------------------------------------------------------------*/
#if !HK_PLATFORM_ANDROID
    [hkToolTip("Refresh the selected folder from disk.")]
    [hkNonUndoableCommand(true)]
#endif
    public class hkRefreshFolderCommand : hkFolderCommand
    {
        public hkRefreshFolderCommand(string folderName) : base(folderName) { }

        public override bool Enabled
        {
            get
            {
                return (hkDataStore.ProjectLoaded && !hkDataStore.IsSimulating);
            }
        }

        public override string Name
        {
            get
            {
                return "Refresh " + m_folderName;
            }
        }

        public string ToolTip
        {
            get
            {
                return this.Name + " from disk.";
            }
        }

        public override void Execute()
        {
            if (hkDataStore.IsSimulating) return;
            bool undoable = true;
            bool updateSourceControl = (m_folderName == "CharacterAssets" || 
                                        m_folderName == "Behaviors" || 
                                        m_folderName == "Characters" || 
                                        m_folderName == "Terrain");

            // For these cases, integrate the files against source control
            List<hkRefFile> refreshedFiles = new List<hkRefFile>();
            if (updateSourceControl)
            {
                if (!hkDataStore.PromptForFileRefresh(refreshedFiles, false))
                    return;
            }

            // Refresh the folders from disk
            hkDataStore.Log.AddMessage("Refreshing " + m_folderName + "...");
            switch (m_folderName)
            {
                case "Animations":
                {
                    hkDataStore.RefreshAllAnimations();
                    refreshedFiles.AddRange(hkDataStore.Animations.ChildFiles.SafeDerefAllToList());
                    break;
                }
                case "Behaviors":
                {
                    hkDataStore.RefreshAllBehaviors();
                    refreshedFiles.AddRange(hkDataStore.Behaviors.ChildFiles.SafeDerefAllToList());

                    // Rebuild the AssetViewer's tabs to refresh the character list 
                    hkMessagePump.Send(this, "RebuildAssetViewer", true, true); 
                    break;
                }
                case "CharacterAssets":
                {
                    hkDataStore.RefreshAllCharacterAssets(hkDataStore.CharacterAssets);
                    refreshedFiles.AddRange(hkDataStore.CharacterAssets.ChildFiles.SafeDerefAllToList());
                    hkDataStore.Log.AddMessage("Rebuilding Characters Assets");

                    // Rebuild the CharacterAssetViewer's tabs to refresh the rig list 
                    hkMessagePump.Send(null, "RefreshCharacterEditor"); 
                    break;
                }
                case "Scripts":
                {
                    hkDataStore.RefreshAllScripts();
                    refreshedFiles.AddRange(hkDataStore.Scripts.ChildFiles.SafeDerefAllToList());
                    break;
                }
                case "Terrain":
                {
                    List<hkTerrainHKX> terrains = new List<hkTerrainHKX>();
                    
                    terrains.AddRange(hkDataStore.ToolEnvironment.ActiveTerrains);

                    hkDataStore.ToolEnvironment.RemoveAllTerrains();

                    bool successful = hkDataStore.RefreshAllTerrains();
                    if (!successful)
                    {
                        foreach (hkTerrainHKX activeTerrain in terrains)
                            hkDataStore.ToolEnvironment.AddTerrain(activeTerrain);
                        break;
                    }

                    refreshedFiles.AddRange(hkDataStore.Terrains.ChildFiles.SafeDerefAllToList());

                    hkMessagePump.Send(this, "RefreshTerrain", null, null, null);

                    // Go through each item in all of Terrains folder...
                    for (int f = 0; f < hkDataStore.Terrains.ChildFiles.RefCount; f++)
                    {
                        hkRefFile refFile = hkDataStore.Terrains.ChildFiles.QuickDeref(f);
                        if(refFile == null)
                            continue;

                        hkTerrainHKX terrain = refFile.ChildItems.QuickDeref(0) as hkTerrainHKX;
                        if(terrain == null)
                            continue;

                        foreach(hkTerrainHKX activeTerrain in terrains)
                        {
                            if(activeTerrain.HKXFilename==terrain.HKXFilename)
                                hkDataStore.ToolEnvironment.AddTerrain(terrain);
                        }
                    }
                    break;
                }
                default:
                {
                    undoable = false;
                    updateSourceControl = false;
                    break;
                }
            }

            // Rebuild the assets tab
            if (undoable)
                hkMessagePump.Send(this, "RebuildAssetsTab");

            if (updateSourceControl)
                hkUndoSystem.Flush();

            hkDataStore.UpdateFromSourceControl(refreshedFiles);
            hkDataStore.Log.AddMessage("Finished Refreshing " + m_folderName + "...");
        }
    }

    /*-------------------------------------------------------
    * Create New Character
    * Creates a new character in the project
    *-----------------------------------------------------*/
#if !HK_PLATFORM_ANDROID
    [hkToolTip("Creates a new character in the current project.")]
    [hkNonUndoableCommand]
#endif
    public class hkNewCharacterCommand : hkCommand
    {
        public hkNewCharacterCommand() { }

        public bool Enabled
        {
            get
            {
                return hkDataStore.ProjectLoaded;
            }
        }

        public string Name
        {
            get
            {
                return "New Character...";
            }
        }

        public void Execute()
        {
            // Create a new character with the default values.
            hkDataStore.CreateCharacter(true);
        }
    }

    /*--------------------------------------------------------------
    * hkDeleteFromProjectAndServerCommand
    *------------------------------------------------------------*/
    public class hkDeleteFromProjectAndServerCommand : hkSourceControlCommand
    {
        /// <summary>
        /// Creates the command to delete the given files from the project and, where present, from the depot.
        /// </summary>
        public hkDeleteFromProjectAndServerCommand(hkRefFile refFile) : base(refFile) { }
        public hkDeleteFromProjectAndServerCommand(List<hkRefFile> refFiles) : base(refFiles) { }

        public override bool Enabled
        {
            get
            {
                // Execute deletes files that are not in the depot from the project too.
                return this.m_refFiles.Count > 0;
            }
        }
        
        public override string Name
        {
            get
            {
                foreach (hkRefFile f in this.m_refFiles)
                {
                    if (f.SourceControlData.IsOnServer)
                        return "Delete From Project and Depot";
                }
                return "Delete From Project";
            }
        }

        public override void Execute()
        {
            // Split the refFiles between ones that are in depot and those that aren't
            List<hkRefFile> refFilesInDepot = new List<hkRefFile>();
            List<hkRefFile> refFilesLocal = new List<hkRefFile>();
            foreach (hkRefFile refFile in m_refFiles)
            {
                if (refFile.SourceControlData.IsOnServer)
                    refFilesInDepot.Add(refFile);
                else
                    refFilesLocal.Add(refFile);
            }

            // QUERY TO USER
            if (refFilesInDepot.Count > 0)
            {
                hkVersionControlConfirmDeleteForm delForm = new hkVersionControlConfirmDeleteForm(refFilesInDepot.Count > 1, refFilesInDepot[0].ShortFilename);
                if (System.Windows.Forms.DialogResult.Yes != delForm.ShowDialog())
                    return;
            }

            bool needToRebuildAssetViewer = false;

            // Delete the files that are in the depot
            if (refFilesInDepot.Count > 0)
                needToRebuildAssetViewer = hkSourceControlSystem.GetSourceControlSystem().DeleteFromDepot(refFilesInDepot);
            

            // Delete the files from the project that are not in the depot
            if (refFilesLocal.Count > 0)
            {
                // First build a list of files currently in the project
                List<hkRefFile> oldRefFiles = new List<hkRefFile>();
                hkDataStore.Root.EnumerateFiles(oldRefFiles);

                // Now build a list of the compressed names of these files
                List<string> oldRefFileCompressedNames = new List<string>();
                foreach (hkRefFile f in oldRefFiles)
                {
                    string compressedName = f.LongFilename;
                    hkDirectoryUtils.CompressPath(ref compressedName);
                    oldRefFileCompressedNames.Add(compressedName);
                }

                // For each of the refFiles given to us, find a hkRefFile with the passed in name in the list of file currently in the project
                for (int refFileIndex = 0; refFileIndex < refFilesLocal.Count; refFileIndex++)
                {
                    string compressedName = refFilesLocal[refFileIndex].LongFilename;
                    hkDirectoryUtils.CompressPath(ref compressedName);
                    int foundIndex = oldRefFileCompressedNames.IndexOf(compressedName);
                    if (foundIndex > -1)
                    {
                        // We found a match, let's delete it!
                        hkRefFile refFile = oldRefFiles[foundIndex];
                        needToRebuildAssetViewer |= hkDataStore.DeleteFile(refFile);
                    }
                }
            }

            if (needToRebuildAssetViewer)
                hkMessagePump.Send(this, "RebuildAssetViewer", true, true);
        }
    }

    /*--------------------------------------------------------------
    * hkAddModifierGeneratorToLayerCommand
    *------------------------------------------------------------*/
#if !HK_PLATFORM_ANDROID
    [hkUndoDescription("Add Modifier Generator to Blend...")]
    [hkToolTip("Adds a child modifier generator to the selected layer generator. The modifier and generator are chosen in a dialog.")]
#endif
    public class hkAddModifierGeneratorToLayerCommand : hkLayerGeneratorNodeCommand
    {
        public hkAddModifierGeneratorToLayerCommand(hkLayerGenerator layerGen) : base(layerGen) { }

        public override string Name
        {
            get
            {
                return "Modifier Generator...";
            }
        }

        public override bool RequiresRebuild
        {
            get
            {
                return false;
            }
        }

        public override void Execute()
        {
            hkLayerGenerator layerGenerator = m_baseNode as hkLayerGenerator;
            if (layerGenerator == null)
                return;

            hkRefFile parentRefFile = layerGenerator.ParentFile.QuickDeref(0);
            if (parentRefFile == null)
                return;

            // Let the user pick the modifier and generator
            hkModifierGenerator modifierGenerator = hkSelectObjectsForm.CreateUserChosenModifierGenerator(
                typeof(hkModifierGenerator), parentRefFile, layerGenerator, null, null, 0f, 0f);
            if (modifierGenerator == null)
                return;

            hkBaseNode childNode = modifierGenerator.ChildNode.QuickDeref(0);
            bool childIsSingleUse = childNode != null && childNode.ParentNodes.RefCount < 2;

            layerGenerator.AddNodeToLayer(modifierGenerator);
            hkDataStore.FixGraphOnNewNodesAdded(childIsSingleUse, parentRefFile);
        }
    }

    /*--------------------------------------------------------------
    * hkAddBlendToLayerCommand
    *------------------------------------------------------------*/
#if !HK_PLATFORM_ANDROID
    [hkToolTip("Adds a child blend to the selected layer generator. The clips making up the layer are chosen in a dialog.")]
    [hkUndoDescription("Add Blend to Layer Generator...")]
#endif
    public class hkAddBlendToLayerCommand : hkLayerGeneratorNodeCommand
    {
        public hkAddBlendToLayerCommand(hkLayerGenerator layerGenerator) : base(layerGenerator) { }

        public override string Name
        {
            get
            {
                return "Blend...";
            }
        }

        public override bool RequiresRebuild
        {
            get
            {
                return false;
            }
        }

        public override void Execute()
        {
            hkGeneratorCommandUtils.AddBlendToNode(m_baseNode as hkIHasGeneratorChildren, m_baseNode.ParentFile.QuickDeref(0));
        }
    }

    /*--------------------------------------------------------------
    * hkSaveCopyAsCommand
    *------------------------------------------------------------*/
    public class hkSaveCopyAsCommand : hkFileCommand
    {
        public hkSaveCopyAsCommand(hkRefFile refFile) : base(refFile) { }

        public override string Name
        {
            get
            {
                return "Save Copy As...";
            }
        }

        public override void Execute()
        {
            if (m_refFiles == null) return;

            // Keep the extension but nothing else
            string FileExtension = System.IO.Path.GetExtension(m_refFiles[0].ItemName);

            bool OldIgnoreRefMessage = hkDataStore.OnGetAssetViewIgnoreRefMessages();
            hkDataStore.OnSetAssetViewIgnoreRefMessages(true);

            bool bChanged;

            // make a copy, not undoable or using filecommand's list of returned files
            using (new hkUndoSystem.DisableUndoSystem())
            {
                bChanged = hkDataStore.RenameFile(m_refFiles[0], m_refFiles[0].ItemName, FileExtension, true, true);
                if (bChanged == true)
                    hkMessagePump.Send(this, "ProjectChange");
            }

            hkDataStore.OnSetAssetViewIgnoreRefMessages(OldIgnoreRefMessage);
        }
    }
}
