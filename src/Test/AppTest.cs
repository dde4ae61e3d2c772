/*
 * Replays queued text commands into TimpanogosBoxManager.INSTANCE.AnalyzeTimpanogosBoxMessage, one
 * per timer tick. Prepare fills the queue and Start begins a five-second DispatcherTimer, so
 * Prepare must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;

namespace LorneDex.Test{
    public class AppTest {
        private static List<string> _commands = new List<string>();
        private static int _prepareCount = 0;
        private static int _count = 0;


        public static void Prepare() {
            _commands.Add("EP NHAN SETTINGS LOCAL_NUMBER 123");
        }

        public static void Start() {
            var timer = new DispatcherTimer();
            timer.Tick += new EventHandler(Timer_Tick);
            timer.Interval = new TimeSpan(0, 0, 5);
            timer.Start();
        }

        private static void Timer_Tick(object sender, EventArgs e) {
            // The first tick is skipped, so the first command is sent after about ten seconds.
            // After the queue runs out, the timer keeps ticking but does nothing.
            if (++_prepareCount > 1) {
                if (_count < _commands.Count) {
                    TimpanogosBoxManager.INSTANCE.AnalyzeTimpanogosBoxMessage(_commands[_count]);
                    ++_count;
                }
            }
        }
    }
}
