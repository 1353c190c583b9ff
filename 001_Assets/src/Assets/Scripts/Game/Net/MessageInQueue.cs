/*
 * Buffers incoming messages that may arrive out of order and hands them out strictly in number
 * order. TrySet puts a message in a fixed ring at its distance from the next expected number.
 * TryDequeue releases the head slot only once it is filled, then advances the head slot and the
 * expected number together. Numbering starts at 1, and Reset returns the queue to that state.
 */
using System;
using Evrino.MadDogs.Server.Api.Channels;

namespace Assets.Scripts.Game.Net
{
    public sealed class MessageInQueue
    {
        #region Fields

        /// <summary>
        /// Fixed ring of slots; a null slot means that number has not arrived yet.
        /// </summary>
        private readonly MessageEnvelope[] messages;

        private int headIndex;
        private int tailIndex;
        /// <summary>
        /// Number expected at headIndex; it starts at 1 and rises by one per dequeue, which keeps
        /// slot and number in step.
        /// </summary>
        private int headMessageNumber;

        #endregion

        #region Constructor

        public MessageInQueue(Int32 size)
        {
            if (size <= 0) throw new ArgumentOutOfRangeException("size");

            this.messages = new MessageEnvelope[size];
            this.headIndex = 0;
            this.tailIndex = 0;
            this.headMessageNumber = 1;
        }

        #endregion

        #region Properties

        public Int32 LastMessageNumber { get { return this.headMessageNumber - 1; } }

        public Int32 Count { get; private set; }

        #endregion

        #region Methods

        public Boolean TryDequeue(out MessageEnvelope message)
        {
            // A null head slot means the next number is still missing, so messages that arrived
            // after it stay buffered.
            message = this.messages[this.headIndex];
            if (message == null)
                return false;

            this.messages[this.headIndex] = null;
            this.headIndex = (this.headIndex + 1) % this.messages.Length;
            this.headMessageNumber++;
            this.Count -= 1;
            return true;
        }

        public Boolean TrySet(Int32 messageNumber, MessageEnvelope message)
        {
            if (message == null) throw new ArgumentNullException("message");
            if (!this.InBounds(messageNumber)) return false;

            // Example: head number 5 is at slot 2 in a ring of 4; number 7 lands at (2 + 2) % 4 =
            // 0.
            var index = (this.headIndex + (messageNumber - this.headMessageNumber)) % this.messages.Length;
            var wasEmpty = this.messages[index] == null;
            this.messages[index] = message;

            this.tailIndex = Math.Max(this.tailIndex, index);
            // Count grows only when the slot was empty, so setting the same number twice counts it once.
            if (wasEmpty) this.Count += 1;
            return true;
        }

        public void Reset()
        {
            Array.Clear(this.messages, 0, this.messages.Length);
            this.headIndex = 0;
            this.tailIndex = 0;
            this.Count = 0;
            this.headMessageNumber = 1;
        }

        public Boolean InBounds(Int32 messageNumber)
        {
            // With size 4 and head number 1, numbers 1 to 4 are accepted; 5 and numbers already
            // dequeued are rejected.
            return messageNumber >= this.headMessageNumber && messageNumber < this.headMessageNumber + this.messages.Length;
        }

        public MessageEnvelope[] ToArray()
        {
            var array = new MessageEnvelope[this.Count];
            for (var i = 0; i < array.Length; i++)
            {
                var index = (this.headIndex + i) % this.messages.Length;
                array[i] = this.messages[index];
            }
            return array;
        }

        public override string ToString()
        {
            return string.Format("count: {0}, head: {1}", this.Count, this.LastMessageNumber);
        }

        #endregion
    }
}
