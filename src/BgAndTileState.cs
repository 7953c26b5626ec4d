/*
 * Lets the level designer choose the road, ground, mask, water and water-mask textures of the
 * "BackgroundLevel" material, with one nested TextureSelector per material slot. The state passes
 * EnterState, DrawGUI and Update to the five selectors in the same fixed order. EnterState fills
 * each selector's list from a config text asset. DrawGUI records the user's list choice or typed
 * file path, and Update applies it to the material. A list entry loads a bundled asset and stores
 * its name in ld.mTextures, while a path to an existing file loads that file into the slot
 * instead.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using UnityEngine;

public class BgAndTileState : IDisposable, LevelDesigner.ILevelDesignerState
{
    public BgAndTileState()
    {
        // Each selector pairs a slot name with the material texture property it writes. The slot
        // name is used as the asset folder under Backgrounds, as part of the config list name and
        // as the key into ld.mTextures.
        mRoad = new TextureSelector("Road", "_TileTex");
        mGround = new TextureSelector("Ground", "_MainTex");
        mMask = new TextureSelector("Mask", "_BlendTex");
        mWater = new TextureSelector("Water", "_WaterTex");
        mWaterMask = new TextureSelector("WaterMask", "_WaterBlendTex");
    }

    ~BgAndTileState()
    {
        Dispose(false);
    }
    
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    /// <summary>
    /// With disposing false nothing is touched, so finalization never reaches into selectors.
    /// Nulling each field makes a second Dispose call do nothing.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (mRoad != null)
            {
                mRoad.Dispose();
                mRoad = null;
            }
            if (mGround != null)
            {
                mGround.Dispose();
                mGround = null;
            }
            if (mMask != null)
            {
                mMask.Dispose();
                mMask = null;
            }
            if (mWater != null)
            {
                mWater.Dispose();
                mWater = null;
            }
            if (mWaterMask != null)
            {
                mWaterMask.Dispose();
                mWaterMask = null;
            }
        }
    }

    public void Update(LevelDesigner ld)
    {
        mRoad.Update(ld);
        mGround.Update(ld);
        mMask.Update(ld);
        mWater.Update(ld);
        mWaterMask.Update(ld);
    }

    public void DrawGUI(LevelDesigner ld)
    {
        GUILayout.BeginArea(new Rect(ld.DockingPoint.x + 20, ld.DockingPoint.y + 90, 900, 550));
        
        // Each selector returns the height it used, which is always 110, so the rows stack at y 0,
        // 110, 220, 330 and 440 inside the area.
        int offset = 0;
        offset += mRoad.DrawGUI(offset, ld);
        offset += mGround.DrawGUI(offset, ld);
        offset += mMask.DrawGUI(offset, ld);
        offset += mWater.DrawGUI(offset, ld);
        offset += mWaterMask.DrawGUI(offset, ld);

        GUILayout.EndArea();
    }
    
    public void EnterState(LevelDesigner ld)
    {
        // Filling the lists pre-selects the entry that matches the texture name saved in
        // ld.mTextures, so the next Update applies the level's current texture.
        mRoad.FillList(ld);
        mGround.FillList(ld);
        mMask.FillList(ld);
        mWater.FillList(ld);
        mWaterMask.FillList(ld);
        
        mBGPos.x =  512.0f;
        mBGPos.y = -512.0f;
        mBGPos.z = 0.0f;
    }

    public void LeaveState(LevelDesigner ld)
    {
        
    }

    Vector3 mBGPos;

    TextureSelector mRoad;
    TextureSelector mGround;
    TextureSelector mMask;
    TextureSelector mWater;
    TextureSelector mWaterMask;

    /// <summary>
    /// Handles one material slot. It keeps the current and previous list selection and the current
    /// and previous path text, so changes can be detected from one frame to the next.
    /// </summary>
    private class TextureSelector : IDisposable
    {
        object mSelection;
        object mPreviousSelection;
        Vector2 mScrollbarPos = new Vector2(0, 0);
        ArrayList mList = new ArrayList();

        string mName = string.Empty;
        string mTextureName = string.Empty;

        string mPreviousFileName = string.Empty;
        string mFileName = string.Empty;
        /// <summary>
        /// Set by the Reload button so the same unchanged path is loaded again.
        /// </summary>
        bool mReloadRequested = false;

        WWW mFileDownloader;
        
        /// <summary>
        /// Holds the texture loaded from a file. Switching back to a list entry drops this
        /// reference and unloads unused assets.
        /// </summary>
        Texture2D mTextureLoadedFromFile = null;

        public TextureSelector(string name, string textureName)
        {
            mName = name;
            mTextureName = textureName;
        }

        /// <summary>
        /// An empty path means list mode and any other path means file mode. Recording the path
        /// afterwards lets SetTextureFromFile skip unchanged paths, and lets DrawGUI offer Reload
        /// only once a path has stayed the same for one Update.
        /// </summary>
        public void Update(LevelDesigner ld)
        {
            if (mFileName.Length == 0)
            {
                SetSelectedTexture(ld);
            }
            else
            {
                SetTexboxTexture(ld);
            }
            mPreviousFileName = mFileName;
        }

        /// <summary>
        /// Applies the list selection to the material and records it under the slot name. If a file
        /// texture was in use, clearing the reference before Resources.UnloadUnusedAssets lets
        /// Unity free it.
        /// </summary>
        void AssignSelectedTexture(LevelDesigner ld)
        {
            ChangeTexture((mSelection as string), ld);
            ld.mTextures[mName] = (mSelection as string);

            mPreviousSelection = mSelection;
            if (mTextureLoadedFromFile != null)
            {
                mTextureLoadedFromFile = null;
                Resources.UnloadUnusedAssets();
            }

        }

        void SetSelectedTexture(LevelDesigner ld)
        {
            if (mPreviousSelection != mSelection || mFileName.Length == 0)
            {
                AssignSelectedTexture(ld);
            }
        }

        void SetTextureFromFile()
        {
            // Loads only when the path differs from the one seen at the previous Update, or when
            // Reload was pressed. For example, an unchanged path with no Reload returns at once.
            if (!mReloadRequested && mPreviousFileName == mFileName)
            {
                return;
            }

            string url = "file://" + mFileName;
            mFileDownloader = new WWW(url);

            while (!mFileDownloader.isDone)
            { }
            
            Texture2D loadedTexture = mFileDownloader.texture;
            if (loadedTexture != null)
            {
                GameObject go = GameObject.Find("BackgroundLevel");
                // The texture scale is read before SetTexture and written back afterwards, so the
                // tiling already set on the material stays in place.
                Vector2	texScale = go.renderer.material.GetTextureScale(mTextureName);
                go.renderer.material.SetTexture(mTextureName, loadedTexture);
                go.renderer.material.SetTextureScale(mTextureName, texScale);

                mTextureLoadedFromFile = loadedTexture;
            }

            // The downloader is released and the reload flag cleared whether or not a texture came
            // back, so a failed load is tried again only after the path changes or Reload is
            // pressed.
            mFileDownloader.Dispose();
            mFileDownloader = null;
            mReloadRequested = false;
        }

        void SetTexboxTexture(LevelDesigner ld)
        {
            // If the typed path does not exist yet, for example while it is still being typed, the
            // slot keeps showing the list selection.
            bool fileExist = File.Exists(mFileName);

            if (fileExist == true)
            {
                SetTextureFromFile();                
            }
            else
            {
                AssignSelectedTexture(ld);
            }
        }

        public void ChangeTexture(string newBG, LevelDesigner ld)
        {
            GameObject bgGO = GameObject.Find("BackgroundLevel");
            // For the water slot the asset path is Backgrounds/Water/ followed by the entry name.
            string bgName = "Backgrounds/" + mName + "/" + newBG;

            var texture = AssetLoader.Load<Texture>(bgName);
            bgGO.renderer.material.SetTexture(mTextureName, texture);
        }

        /// <summary>
        /// This only records the selection and the path text. Update applies them later, so a
        /// change takes effect in the next Update.
        /// </summary>
        public int DrawGUI(int offsetY, LevelDesigner ld)
        {
            GUI.Label(new Rect(0, offsetY, 140, 20), mName + ":");
            
            GUILayout.BeginArea(new Rect(0, offsetY + 20, 300, 90));

            mScrollbarPos = GUILayout.BeginScrollView(mScrollbarPos,
                false, true,
                GUILayout.Width(300), GUILayout.Height(60));
            mSelection = SelectList.CreateSelectList(mList, mSelection, SelectList.RegStyle, SelectList.SelectedStyle);
            GUILayout.EndScrollView();

            mFileName = GuiUtils.BuildTextLabelPair("FullPath", mFileName, GUILayout.MaxWidth(235));
            GUILayout.EndArea();

            // The Reload button appears only when the path is unchanged since the last Update and
            // the file exists. It is placed outside the inner area, in coordinates of the
            // enclosing area.
            if (mFileName == mPreviousFileName && File.Exists(mFileName) == true)
            {
                if (GUI.Button(new Rect(250, offsetY + 120, 50, 20), "Reload"))
                {
                    mReloadRequested = true;
                }
            }

            // The returned height is the 20-pixel label plus the 90-pixel area, which gives 110.
            return 110;
        }   

        public void FillList(LevelDesigner ld)
        {
            mList.Clear();

            // For the road slot the list asset is Configs/BGRoadList. It holds one texture name
            // per line, and empty lines are skipped.
            var assetTextBG = AssetLoader.Load<TextAsset>("Configs/BG" + mName + "List");
            MemoryStream stream = new MemoryStream(StrToByteArray(assetTextBG.text));

            using (StreamReader reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (string.IsNullOrEmpty(line) == false)
                    {
                        mList.Add(line);

                        // A matching line sets both the current and the previous selection, so
                        // entering the state is not counted as a new choice.
                        if (string.Compare(ld.mTextures[mName] as string, line) == 0)
                        {
                            mSelection = line;
                            mPreviousSelection = mSelection;
                        }
                    }
                }
            }
        }
		
		private static byte[] StrToByteArray(string str)
	    {
	        // The text asset is turned into UTF-8 bytes so StreamReader can split it into lines.
	        System.Text.UTF8Encoding  encoding=new System.Text.UTF8Encoding();
	        return encoding.GetBytes(str);
	    }

        ~TextureSelector()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (mFileDownloader != null)
                {
                    mFileDownloader.Dispose();
                    mFileDownloader = null;
                }
            }
        }
    }
}
