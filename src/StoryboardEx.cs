/*
 * Wraps a WPF Storyboard that holds its final values, keeps a play status beside it, and runs one
 * caller callback when a run finishes. SetTargetProperty adds animations bound to a target and
 * property path. Begin starts them and arms the completion handler, while Pause, Resume and Stop
 * drive the storyboard and update Status. A begin counter lets the completion handler tell whether
 * its callback restarted playback.
 */
using System;
using System.AddIn;
using System.Windows;
using System.Windows.Media.Animation;

namespace SynoNex.App.Foundation.Common
{
    public enum STATUS
    {
        STOPPED,
        PLAYING,
        PAUSED,
    }

    public class StoryboardEx
    {
        public delegate void CompleteCallback();

        protected Storyboard _storyboard;

        protected DependencyObject Target { get; set; }
        public STATUS Status;

        private CompleteCallback _OnComplete;
        /// <summary>
        /// Counts Begin calls, so OnStoryboardComplete can compare its value before and after the
        /// callback to detect a restart.
        /// </summary>
        private int _beginCount;

        public StoryboardEx()
        {
            // HoldEnd keeps the animated properties at their final values after a run ends.
            _storyboard = new Storyboard()
            {
                FillBehavior = FillBehavior.HoldEnd
            };
            Status = STATUS.STOPPED;
        }

        public void SetTargetProperty(DependencyObject target, DependencyObject ani, PropertyPath path)
        {
            Target = target;

            _storyboard.Children.Add(ani as Timeline);
            Storyboard.SetTarget(ani, Target);
            Storyboard.SetTargetProperty(ani, path);
        }

        public void Begin(CompleteCallback OnComplete)
        {
            // Only the latest callback is kept, so a Begin during a run replaces the earlier
            // callback.
            this._OnComplete = OnComplete;
            _beginCount++;
            // Removing before adding keeps a single subscription when Begin is called repeatedly,
            // so the handler runs once per completion.
            _storyboard.Completed -= OnStoryboardComplete;
            _storyboard.Completed += OnStoryboardComplete;
            Status = STATUS.PLAYING;
            _storyboard.Begin();
        }

        public void Pause()
        {
            if (_storyboard != null)
            {
                _storyboard.Pause();
            }
            Status = STATUS.PAUSED;
        }

        public void Resume()
        {
            if (_storyboard != null)
            {
                _storyboard.Resume();
            }
            Status = STATUS.PLAYING;
        }

        public void Stop()
        {
            if (_storyboard != null)
            {
                // Seeking to zero and then pausing shows the starting values without removing the
                // storyboard's clock.
                _storyboard.Seek(TimeSpan.FromSeconds(0));
                _storyboard.Pause();

            }
            Status = STATUS.STOPPED;
        }

        /// <summary>
        /// Unsubscribes before running the callback; Begin subscribes once again. Status is set to
        /// STOPPED only after the callback returns, so the callback still sees PLAYING, and only when
        /// the callback did not call Begin again.
        /// </summary>
        private void OnStoryboardComplete(object sender, EventArgs e)
        {
            _storyboard.Completed -= OnStoryboardComplete;
            int beginCount = _beginCount;
            if (_OnComplete != null)
            {
                _OnComplete();
            }
            if (_beginCount == beginCount)
            {
                Status = STATUS.STOPPED;
            }
        }
    }
}
