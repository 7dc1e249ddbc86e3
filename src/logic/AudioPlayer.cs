/*
 * Plays a given sample on this player, and mutes or unmutes the whole audio bus that the player is
 * routed to.
 */
using Godot;

namespace lanraro.scripts.logic
{
    public class AudioPlayer : AudioStreamPlayer
    {
        public void MuteBus(bool isMuted)
        {
            AudioServer.SetBusMute(AudioServer.GetBusIndex(Bus), isMuted);
        }

        public void SetAndPlay(AudioStreamSample audio)
        {
            Stream = audio;
            Play();
        }
    }
}
