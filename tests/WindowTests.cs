/*
 * Tests cover window handling, the boot logo screens, quick load, the social buttons and the music
 * playlist on a running game. UI and Audio fetch the UIManager and AudioManager from the
 * ServiceLocator on every use, so they always point at the current run. Esc sends the UIEscDown
 * action and waits one frame for the UI to react. Opening a window pauses time, and closing the
 * last one restores time scale 1.
 */
using System.Linq;
using CALLENEX.Audio;
using CALLENEX.Quests;
using Host;
using Tokyo.Math;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class WindowTests
    {
        private static UIManager UI => ServiceLocator.Current.Get<UIManager>();
        private static AudioManager Audio => ServiceLocator.Current.Get<AudioManager>();

        private static void Esc()
        {
            HostInput.Action("UIEscDown");
            GameRun.Frames(1);
        }

        [Fact]
        public void EscOpensThePauseMenuAndClosesItAgain()
        {
            GameRun.StartPlaying();
            // The first Esc opens the pause menu, pauses time and plays the window-open sound on
            // the UI audio source. The second Esc closes it.
            Esc();
            Assert.True(UI.IsOpenedWindow(WindowType.PauseMenu));
            Assert.Equal(0f, Time.timeScale);
            var uiSource = SceneKit.Get<AudioSource>(Audio, "_uiSource");
            Assert.Equal("sfx.ui_windowopen", uiSource.clip.name);
            Assert.True(uiSource.isPlaying);

            Esc();
            Assert.False(UI.HasOpenedWindow);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void OneWindowIsCurrentAtATime()
        {
            GameRun.StartPlaying();
            Esc();
            var pauseMenu = UI.GetWindowByType(WindowType.PauseMenu);
            // Opening credits from the pause menu deactivates the pause menu instead of keeping
            // both shown, and time stays paused.
            HostInput.Click(SceneKit.Get<Button>(pauseMenu, "_creditsButton"));
            GameRun.Frames(1);
            Assert.True(UI.IsOpenedWindow(WindowType.CreditsWindow));
            Assert.False(pauseMenu.gameObject.activeSelf);
            Assert.Equal(0f, Time.timeScale);

            // The pause button asks for the pause menu in place of the credits, then for the open pause menu: it closes.
            var pauseButton = UI.GetComponentsInChildren<Button>().First(i => i.name == "PauseButton");
            // The pause button is found by its GameObject name among all of the UIManager's child
            // buttons.
            HostInput.Click(pauseButton);
            GameRun.Frames(1);
            Assert.True(UI.IsOpenedWindow(WindowType.PauseMenu));
            HostInput.Click(pauseButton);
            GameRun.Frames(1);
            Assert.False(UI.HasOpenedWindow);
            Assert.Equal(1f, Time.timeScale);
        }
    
        [Fact]
        public void SocialButtonsOpenTheirLinksAndSendTheirQuestEvents()
        {
            GameRun.StartPlaying();
            // The panel must be active from the start. Clicking each button in child order must
            // open the links in the asserted order and complete quest.social.
            var social = SceneKit.Get<GameObject>(UI, "_socialButtonsPanel");
            Assert.True(social.activeSelf);
            foreach (var button in social.GetComponentsInChildren<Button>()) HostInput.Click(button);
            Assert.Equal(new[] { "https://chat.example/invite", "https://social.example/studio", "steam://store/STEAM_APP_ID" }, Application.OpenedURLs);
            Assert.True(DataManager.GetConfig<QuestDataSO>("quest.social").IsComplete);
        }

        [Fact]
        public void TheBootShowsTheLogoScreensThenTheVersion()
        {
            // Sixty frames into the boot only the publisher logo shows. Within four seconds it
            // gives way to the developer logo, which is gone four seconds later, by which time the
            // version text is set.
            GameRun.Start(frames: 60);
            var publisher = SceneKit.Get<GameObject>(UI, "_publisherLogoScreen");
            var developer = SceneKit.Get<GameObject>(UI, "_developerLogoScreen");
            Assert.True(publisher.activeSelf);
            Assert.False(developer.activeSelf);
            GameRun.Seconds(4f);
            Assert.False(publisher.activeSelf);
            Assert.True(developer.activeSelf);
            GameRun.Seconds(4f);
            Assert.False(developer.activeSelf);
            Assert.Equal("v0.9.315", SceneKit.Get<TMPro.TextMeshProUGUI>(UI, "_versionText").text);
        }

        [Fact]
        public void QuickLoadShowsTheLoadingScreenWhileTheLevelReloads()
        {
            GameRun.StartPlaying();
            var loading = SceneKit.Get<GameObject>(UI, "_loadingScreen");
            HostInput.Action("QuickLoad");
            // At 0.3 seconds into QuickLoad the loading screen is up. Two seconds later the reload
            // has finished, the screen is hidden and input is no longer blocked.
            GameRun.Seconds(0.3f);
            Assert.True(loading.activeSelf);
            GameRun.Seconds(2f);
            Assert.False(loading.activeSelf);
            Assert.False(InputManager.IsBlocked);
        }

        [Fact]
        public void TheNextSongStartsWhenOneEnds()
        {
            GameRun.StartPlaying();
            var music = SceneKit.Get<AudioSource>(Audio, "_musicSource");
            Assert.Equal("music.theme1", music.clip.name);
            Assert.True(music.isPlaying);
            // theme1 ends within 90 seconds and theme2 starts. Within a further 120 seconds the
            // playlist wraps back to theme1.
            GameRun.Seconds(90f);
            Assert.Equal("music.theme2", music.clip.name);
            Assert.True(music.isPlaying);
            GameRun.Seconds(120f);
            Assert.Equal("music.theme1", music.clip.name);

            // Volumes per mixer channel from the settings (master 10, music and effects 8 of 10); effects drive the UI group too.
            var mixer = SceneKit.Get<AudioMixer>(Audio, "_mixer");
            // The expected level for a setting of 8 of 10: 0.8 is eased with OutQuad, then lerped
            // between -80 and 0 on the mixer. Master at 10 must read exactly 0.
            var eight = Mathf.Lerp(-80f, 0f, TokyoEasings.Ease(0.8f, EaseType.OutQuad));
            Assert.True(mixer.GetFloat("VolumeMaster", out var master) && master == 0f);
            Assert.True(mixer.GetFloat("VolumeMusic", out var musicVolume) && musicVolume == eight);
            Assert.True(mixer.GetFloat("VolumeSFX", out var sfx) && sfx == eight);
            Assert.True(mixer.GetFloat("VolumeUI", out var uiVolume) && uiVolume == eight);
        }
    }
}
