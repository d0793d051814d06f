/*
 * A demo-end window that cannot be closed until a 7 second timer finishes. Opening hides the quit
 * button and video image and blocks closing. It builds a timer whose updates drive a slider and
 * two countdown texts. When the timer ends, closing is allowed, the slider is hidden and the quit
 * button is shown. The video is prepared after the base open and is shown only once preparation
 * completes. Close removes the button listeners and the video subscription.
 */
using Tokyo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Video;

namespace CALLENEX.UI
{
    public class UIDemoEndWindow : UIBaseWindow
    {
        [SerializeField] private Slider _delaySlider;
        [SerializeField] private TextMeshProUGUI _sliderText1;
        [SerializeField] private TextMeshProUGUI _sliderText2;

        [SerializeField] private Button _quitButton;
        [SerializeField] private VideoPlayer _videoPlayer;
        [SerializeField] private RawImage _videoImage;

        public override void Open(UIManager uiManager, UIBaseWindowParams windowParams, UIWindowEvents windowEvents)
        {
            // Closing stays blocked until the delay timer's end handler clears this flag.
            IsDisabledClosing = true;
            _quitButton.gameObject.SetActive(false);
            // A listener is added on every open; Close removes all listeners, so reopening does
            // not stack duplicate handlers.
            _quitButton.onClick.AddListener(OnCloseClick);
            _videoImage.enabled = false;
            StartDelay();
            base.Open(uiManager, windowParams, windowEvents);
            PrepareVideo();
            OnWindowOpened?.Invoke();
        }


        private void OnCloseClick()
        {
            _uiManager.CloseWindow(WindowType.DemoEndWindow);
        }

        public override void Close()
        {
            _quitButton.onClick.RemoveAllListeners();
            _videoPlayer.Stop();
            // PrepareVideo subscribes on every open, so this unsubscribe keeps OnVideoPrepared
            // from running twice after a reopen.
            _videoPlayer.prepareCompleted -= OnVideoPrepared;
            base.Close();
        }

        private void StartDelay()
        {
            float delayTime = 7f;
            _delaySlider.value = 0f;

            TokyoLerp delayLerp = new TokyoLerp(delayTime, updateType: UpdateType.Update, isSafe: true);
            delayLerp.OnLerpUpdate += ((TokyoLerp lrp) =>
            {
                _delaySlider.value = lrp.Value;
                // The text shows Value times Time rounded by the "0" format, for example 3.6
                // becomes "4".
                SetSliderText(lrp.Value * lrp.Time);
            });
            delayLerp.OnLerpEnd += ((TokyoLerp lrp) =>
            {
                IsDisabledClosing = false;
                _delaySlider.gameObject.SetActive(false);
                _quitButton.gameObject.SetActive(true);
            });
        }

        private void SetSliderText(float value)
        {
            _sliderText1.text = value.ToString("0");
            _sliderText2.text = value.ToString("0");
        }

        public void OpenSteam()
        {
            _uiManager.OpenSteam();
        }

        public void OpenDiscord()
        {
            _uiManager.OpenDiscord();
        }

        private void PrepareVideo()
        {
            _videoPlayer.prepareCompleted += OnVideoPrepared;
            _videoPlayer.Prepare();
        }

        private void OnVideoPrepared(VideoPlayer source)
        {
            _videoPlayer.Play();
            // The image stays hidden until the player is ready, and it is revealed at the same
            // moment playback starts.
            _videoImage.enabled = true;
        }
    }
}
