/*
 * Plays the main scene and checks the first-launch help panel. The panel shows with its toggle on,
 * and three leftward swipes page through it and then close it. Turning the toggle off stores 0
 * under LaunchShowHelp. A restart on the same data folder then finds the panel hidden.
 */
using Ixvalin.Tests.Start;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Ixvalin.Tests.SceneComponents
{
    // The first-launch help in the player's main scene.
    public class HelpScreenTest : StartTest
    {
        [Fact]
        public void HelpShowsOnFirstLaunchPagesBySwipeClosesAfterTheLastAndStaysHiddenOnceItsToggleIsOff()
        {
            Play();
            var help = Object.FindObjectOfType<SteupShowHelp>();
            GameObject panel = help.HelpPanel;
            var pages = (RectTransform)panel.transform.Find("Pages");
            Assert.True(panel.activeSelf);
            Assert.True(help.toggle.isOn);
            EngineHost.RunFrames(2);
            // Two frames let the layout place the pages, so the second page sits one page width,
            // 1440, to the right of the first.
            Assert.Equal(new Vector2(1440, 0), ((RectTransform)pages.GetChild(1)).anchoredPosition);

            var handler = panel.GetComponent<UIHelpHandler>();
            // Each pass drags 400 px to the left and then waits 30 frames. The first two passes
            // shift the strip by one page width each: page 1 gives -1440 and page 2 gives -2880.
            for (int page = 1; page <= 3; page++)
            {
                handler.OnBeginDrag(new PointerEventData { position = new Vector2(900, 900) });
                handler.OnDrag(new PointerEventData { position = new Vector2(500, 900) });
                handler.OnEndDrag(new PointerEventData { position = new Vector2(500, 900) });
                EngineHost.RunFrames(30);
                if (page < 3)
                {
                    Assert.Equal(new Vector2(-1440 * page, 0), pages.anchoredPosition);
                }
            }
            Assert.False(panel.activeSelf); // swiped past the last page

            // The toggle writes the preference as soon as it changes, so the value can be read
            // back before quitting.
            help.toggle.isOn = false;
            Assert.Equal(0, PlayerPrefs.GetInt("LaunchShowHelp"));
            EngineHost.Quit();
            // Reset keeps the same DataFolder, and ClearStatics drops state left over from the
            // first run. Only the stored preference carries over into the second Play.
            EngineHost.Reset(DataFolder);
            ClearStatics();
            Play();
            Assert.False(Object.FindObjectOfType<SteupShowHelp>().HelpPanel.activeSelf);
        }
    }
}
