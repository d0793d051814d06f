/*
 * Looks up the AudioManager service, starts the music and completes without waiting for playback.
 */
using CALLENEX.Audio;
using Tokyo.Command;

public class PlayMusicCommand : BaseCommand
{
    protected override void ExecInternal()
    {
        var audioManager = ServiceLocator.Current.Get<AudioManager>();
        audioManager.PlayMusic();
        NotifyComplete();
    }
}
