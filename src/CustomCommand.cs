/*
 * Describes one custom button: its label, press and release command strings, and enabled flag.
 */
using System;

namespace LorneDex
{
    public class CustomCommand
    {
        public int Id { get; set; }
        public String CustomLabel { get; set; }
        public String CustomPressCommand { get; set; }
        public String CustomReleaseCommand { get; set; }
        public bool IsEnabled { get; set; }
    }
}
