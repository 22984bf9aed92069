/*
 * Reads and writes a movie NFO document whose root element is "movie", and fills in technical
 * stream details from the media file itself. ParseNfo records the path, loads the XML through
 * NfoParse and copies the shared video fields into this object, returning false when loading fails
 * or anything throws. SaveNfo builds a fresh document from the same fields with NfoBuilder and
 * writes it out. GetMediaInfo is independent of both and replaces FileInfo only when the MediaInfo
 * probe succeeds.
 */
using eVideo.NfoLib.Models;
using eVideo.NfoLib.Models.Abstract;
using eVideo.NfoLib.Tools;
using MediaInfo;
using Microsoft.Extensions.Logging.Abstractions;

namespace eVideo.NfoLib;

public class MovieNfo : BaseNfoItem
{
    public override string XmlRootName => "movie";

    public FileInfo FileInfo { get; set; } = new();

    public override bool ParseNfo(string path)
    {
        try
        {
            // NfoPath is assigned before loading, so it keeps the path even when parsing then
            // fails.
            NfoPath = path;

            var parse = new NfoParse();
            if (!parse.LoadXml(path))
                return false;
            parse.GetVideoBaseInfo(this);


        }
        catch (Exception)
        {
            return false;
        }

        return true;
    }
    public override bool SaveNfo(string path)
    {
        var builder = new NfoBuilder(XmlRootName);

        builder.AddVideoBaseInfo(this);

        builder.Xml.Save(path);

        // Returns true whenever Save completes; a write failure throws to the caller rather than
        // yielding false.
        return true;
    }

    public void GetMediaInfo(string mediaPath)
    {
        try
        {
            MediaPath = mediaPath;
            var fileInfo = new MediaInfoWrapper(mediaPath, NullLogger.Instance);

            if (fileInfo.Success)
            {
                FileInfo.VideoHeight = fileInfo.Height;
                FileInfo.VideoWidth = fileInfo.Width;

                var item = new FileInfo()
                {
                    VideoHeight = fileInfo.Height,
                    VideoWidth = fileInfo.Width,
                    VideoAspect = fileInfo.AspectRatio,
                    VideoCodec = fileInfo.VideoCodec,
                    VideoFrameRate = fileInfo.Framerate,
                    Duration = fileInfo.Duration,
                    DurationInSeconds = fileInfo.Duration * 60,
                    AudioBitRate = fileInfo.AudioRate,
                    AudioChannels = fileInfo.AudioChannels,
                    AudioCodec = fileInfo.AudioCodec,
                    AudioSampleRateHz = fileInfo.AudioSampleRate,
                    AudioLanguage = fileInfo.AudioStreams?.FirstOrDefault()?.Language ?? "",
                    SubtitleLanguage = fileInfo.Subtitles?.FirstOrDefault()?.Language ?? ""
                };

                FileInfo = item;
            }
        }
        catch (Exception)
        {

        }
    }
}
