namespace MediaPlayer
{
    /// <summary>
    /// A MediaPlayer that knows whether it is playing: Play, Pause and Stop keep _playing in step.
    /// </summary>
    public class BetterMediaPlayer : System.Windows.Media.MediaPlayer
    {
        public bool _playing = false;

        public new void Play()
        {
            base.Play();
            _playing = true;
        }

        public new void Pause()
        {
            base.Pause();
            _playing = false;
        }

        public new void Stop()
        {
            base.Stop();
            _playing = false;
        }

        /// <summary>
        /// Stops and closes the current media, so the next Open starts clean. Close sets the
        /// volume back to its default, so the volume is kept across it.
        /// </summary>
        public void Reset()
        {
            double volume = Volume;
            Stop();
            Close();
            Volume = volume;
        }
    }
}
