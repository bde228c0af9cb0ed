/*
 * Shows a slide deck on a RawImage, one page at a time. PlayPPT loads every page from Resources up
 * front and shows the first. SetPage, Next and Prev move through that array through the Current
 * property, which swaps the displayed texture. The prev and next buttons do not turn pages here:
 * they ask the BigScreenPlayer for a networked page change, and the new page comes back through
 * SetPage. InitBigScreenPPTPlayer must run first, since it resolves the image, the buttons and the
 * owner.
 */
using Baidu.VR.Zion.Internal.ILRuntimeAddition;
using Hotfix.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Hotfix.Custom.UI
{
    class BigScreenPPTPlayer : XRBehaviour
    {
        RawImage pptImage;
        Button prevButton;
        Button nextButton;
        Texture2D[] pptTextures;
        BigScreenPlayer mainPlayer;
        
        int _current = 0;
        public int Current
        {
            get
            {
                return _current;
            }

            set
            {
                _current = value;
                // _current is written before the array is indexed, so an index outside pptTextures
                // still changes Current and then throws IndexOutOfRangeException.
                pptImage.texture = pptTextures[value];
            }
        }
        
        bool inited = false;
        
        public void InitBigScreenPPTPlayer()
        {
            // ExtralDatas slots are positional: 0 is the image, 1 the previous button, 2 the next
            // button and 3 the owning player.
            pptImage = BaseMono.ExtralDatas[0].parama.GetComponent<RawImage>();
            prevButton = BaseMono.ExtralDatas[1].parama.GetComponent<Button>();
            nextButton = BaseMono.ExtralDatas[2].parama.GetComponent<Button>();
            mainPlayer = BaseMono.ExtralDatas[3].parama.GetXRComponent<BigScreenPlayer>();
            
            prevButton.onClick.AddListener(() =>
            {
                mainPlayer.NetworkPrePage();
            });
            nextButton.onClick.AddListener(() =>
            {
                mainPlayer.NetworkNextPage();
            });
            
            inited = true;
        }
        
        public override void OnDestroy()
        {
            // Without Init the button fields are still null, so unhooking them would throw.
            if (!inited)
            {
                return;
            }
            
            prevButton.onClick.RemoveAllListeners();
            nextButton.onClick.RemoveAllListeners();
        }
        
        public void PlayPPT(string[] paths)
        {
            // Replaces the whole deck; with an empty paths array, Current = 0 throws because there
            // is no page 0.
            pptTextures = new Texture2D[paths.Length];
            for (int i = 0; i < paths.Length; ++i)
            {
                pptTextures[i] = Resources.Load<Texture2D>(paths[i]);
            }
            Current = 0;
            // Runs after the old array has been replaced, so textures of the previous deck that
            // nothing else references can be freed.
            Resources.UnloadUnusedAssets();
        }
        
        public void SetPage(int index)
        {
            Current = index;
        }
        
        public void Next()
        {
            // Stops at the last page: with 5 pages and Current at 4, it logs and stays on page 4.
            if (Current == pptTextures.Length - 1)
            {
                Debug.Log("Last PPT");
                return;
            }

            Current = Current + 1;
        }
        
        public void Prev()
        {
            if (Current == 0)
            {
                Debug.Log("First PPT");
                return;
            }

            Current = Current - 1;
        }
    }
}
