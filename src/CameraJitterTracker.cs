/*
 * Measures camera smoothness from final positions fed once per frame. It keeps the last position
 * and the last frame's movement, and scores each frame by how far its movement differs from the
 * previous one. Every score feeds a maximum, a running average, a ring buffer and a debug graph,
 * and scores above the threshold also count as jitter events. Reset returns the tracker to its
 * first-call state.
 */
using System;
using System.Numerics;
using Murder.Utilities;
using Murder;
using Murder.Diagnostics;

namespace Road
{
    internal class CameraJitterTracker
    {
        private Vector2 _lastFinalPosition;
        private Vector2 _lastDelta;
        private bool _hasHistory = false;
        private bool _hasTwoFrames = false;

        private float _maxJerk = 0;
        /// <summary>
        /// Holds the running sum of jerk magnitudes; AvgJerk divides it by the sample count.
        /// </summary>
        private float _avgJerk = 0;
        private int _jerkSamples = 0;
        private int _jitterEvents = 0;

        private readonly float _jitterThreshold;
        private readonly float[] _jerkHistory;
        private int _jerkHistoryIndex;

        public int JitterEvents => _jitterEvents;
        public float MaxJerk => _maxJerk;
        public float AvgJerk => _jerkSamples > 0 ? _avgJerk / _jerkSamples : 0;

        public CameraJitterTracker(float jitterThreshold = 0.5f, int historySize = 300)
        {
            _jitterThreshold = jitterThreshold;
            _jerkHistory = new float[historySize];
        }

        /// <summary>
        /// Call this AFTER the final camera position is computed and set
        /// </summary>
        public bool Track(Vector2 finalPosition)
        {
            bool isJitter = false;

            // The first call only stores the position and the second only stores a delta, so jerk
            // appears from the third call on.
            if (!_hasHistory)
            {
                _lastFinalPosition = finalPosition;
                _hasHistory = true;
                return false;
            }

            Vector2 delta = finalPosition - _lastFinalPosition;

            // Compute jerk only if we have a previous delta to compare against
            if (_hasTwoFrames)
            {
                // Jerk = how different this movement is from last movement
                Vector2 jerk = delta - _lastDelta;
                // Example: positions 0, 1 and 3 on x give deltas 1 and 2 and a jerk of 1, which
                // exceeds the default 0.5 threshold and counts as jitter.
                float jerkMagnitude = jerk.Length();

                // Update stats
                _jerkSamples++;
                _avgJerk += jerkMagnitude;

                if (jerkMagnitude > _maxJerk)
                {
                    _maxJerk = jerkMagnitude;
                }

                // Store in history
                _jerkHistory[_jerkHistoryIndex] = jerkMagnitude;
                // The index wraps by modulo, so the newest historySize magnitudes overwrite the
                // oldest.
                _jerkHistoryIndex = (_jerkHistoryIndex + 1) % _jerkHistory.Length;

                // Detect jitter
                if (jerkMagnitude > _jitterThreshold)
                {
                    _jitterEvents++;
                    isJitter = true;
                }
                GameLogger.PlotGraph(jerkMagnitude, 1000, "CameraJerk");
            }
            else
            {
                _hasTwoFrames = true;
            }

            _lastDelta = delta;
            _lastFinalPosition = finalPosition;
            return isJitter;
        }

        public void Reset()
        {
            _hasHistory = false;
            _hasTwoFrames = false;
            _maxJerk = 0;
            _avgJerk = 0;
            _jerkSamples = 0;
            _jitterEvents = 0;
            _jerkHistoryIndex = 0;
            Array.Clear(_jerkHistory, 0, _jerkHistory.Length);
        }
    }
}
