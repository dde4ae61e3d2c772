/*
 * Groups, for one volume command type, the press and release command strings and the slider-change
 * notification text.
 */
namespace LorneDex
{
    public class VolumeControlCommand
    {
        public VolumeCommandType CmdType { get; set; }

        public string VolumeCommandPress { get; set; }

        public string VolumeCommandRelease { get; set; }

        public string VolumeSliderChangedNotification { get; set; }
    }
}
