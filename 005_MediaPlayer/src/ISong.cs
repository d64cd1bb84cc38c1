namespace MediaPlayer
{
    /// <summary>
    /// A playlist entry; each item of the playlist holds one in its Tag.
    /// </summary>
    public interface ISong
    {
        string path { get; }
    }

    public class Song : ISong
    {
        public string path { get; set; }
    }
}
