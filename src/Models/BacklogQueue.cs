/*
 * Keeps a bounded, lock-guarded history of original and translated text pairs in two parallel
 * queues that every enqueue and dequeue touches together, so the same position in each holds one
 * pair.
 */
using System.Collections.Concurrent;
using System.ComponentModel.DataAnnotations;

namespace CapCap.Models {
    internal class BacklogQueue {
        public int Limit { get; }
        public int Count => _originalLogs.Count;

        private Queue<string> _originalLogs = new();
        private Queue<string> _translatedLogs = new();
        private object _lock = new();

        /// <summary>
        /// A zero or negative limit is rejected.
        /// </summary>
        public BacklogQueue(int limit) {
            if (limit <= 0)
                throw new ArgumentException();

            this.Limit = limit;
        }

        public void Enqueue(string original, string translated) {
            lock(_lock) {
                // Oldest pairs are dropped until there is room, so Count never exceeds Limit.
                while (Count >= Limit) {
                    _originalLogs.Dequeue();
                    _translatedLogs.Dequeue();
                }
                _originalLogs.Enqueue(original);
                _translatedLogs.Enqueue(translated);
            }
        }

        public (string,string) Dequeue() {
            lock(_lock) {
                return (_originalLogs.Dequeue(),_translatedLogs.Dequeue());
            }
        }

        public string OriginalBacklogAt(int index) {
            lock(_lock) {
                // Index 0 is the newest entry and Count - 1 the oldest.
                return _originalLogs.ElementAt(Count - 1 - index);
            }
        }

        public string TranslatedBacklogAt(int index) {
            lock(_lock) {
                return _translatedLogs.ElementAt(Count - 1 - index);
            }
        }
    }
}
