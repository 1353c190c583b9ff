/*
 * Keeps outgoing messages in a growable ring until they are acknowledged, so any unacknowledged
 * one can be fetched again by number. The head number is the last acknowledged number, and the
 * n-th stored message stands for headMessageNumber + n. TryGet maps a number to a slot relative to
 * headIndex. PushHead drops acknowledged messages from the front and rewinds the ring to slot 0
 * once everything is acknowledged. Reset returns to head number 0 with nothing stored.
 */
using System;
using Evrino.MadDogs.Server.Api.Channels;

namespace Assets.Scripts.Game.Net
{
    public sealed class MessageOutQueue
    {
        #region Fields

        /// <summary>
        /// Not readonly, because Enqueue swaps in a larger array when the ring fills.
        /// </summary>
        private MessageEnvelope[] messages;

        private int headIndex;
        /// <summary>
        /// Slot the next Enqueue writes to; Enqueue keeps one slot free, so a full ring is never
        /// confused with an empty one.
        /// </summary>
        private int tailIndex;
        /// <summary>
        /// Last acknowledged number; it starts at 0, so the first stored message stands for number
        /// 1.
        /// </summary>
        private int headMessageNumber;

        #endregion

        #region Constructor

        public MessageOutQueue(Int32 size)
        {
            if (size <= 0) throw new ArgumentOutOfRangeException("size");

            this.messages = new MessageEnvelope[size];
            this.headIndex = 0;
            this.tailIndex = 0;
            this.headMessageNumber = 0;
        }

        #endregion

        #region Properties

        public Int32 FirstMessageNumber { get { return this.headMessageNumber; } }
        /// <summary>
        /// The number of the last stored message: the first number plus the count; the next enqueued
        /// message takes the number after it.
        /// </summary>
        public Int32 LastMessageNumber { get { return this.headMessageNumber + this.Count; } }
        public Int32 Count { get; private set; }

        #endregion

        #region Methods

        public void Enqueue(MessageEnvelope message)
        {
            if (message == null) throw new ArgumentNullException("message");

            var nextTailIndex = (this.tailIndex + 1) % this.messages.Length;
            // The ring is full when advancing the tail would meet the head, that is when Count is
            // Length - 1. Example: length 4 holding 3 messages grows to 6, and the 3 messages are
            // copied in order to slots 0 to 2.
            if (nextTailIndex == this.headIndex)
            {
                var longerMessages = new MessageEnvelope[(int)(this.messages.Length * 1.5)];
                var count = this.Count;
                for (var i = 0; i < count; i++)
                {
                    var index = (this.headIndex + i) % this.messages.Length;
                    longerMessages[i] = this.messages[index];
                }

                this.messages = longerMessages;
                // The copy unwraps the ring, so the head moves to 0 and the tail continues right
                // after the copied messages.
                this.headIndex = 0;
                this.tailIndex = count;
                nextTailIndex = count + 1;
            }
            this.messages[this.tailIndex] = message;
            this.tailIndex = nextTailIndex;
            this.Count += 1;
        }

        public Boolean TryGet(Int32 messageNumber, out MessageEnvelope message)
        {
            message = null;
            // Numbers from head + 1 to head + Length - 1 map to a slot; a number inside that range
            // but past LastMessageNumber still returns true with the slot's content.
            if (messageNumber <= this.headMessageNumber || messageNumber >= this.headMessageNumber + this.messages.Length)
                return false;

            // Offset is taken from headIndex, which holds the first unacknowledged number
            // (headMessageNumber + 1), so the mapping follows the ring as the head moves.
            var indexOffset = (this.headIndex + messageNumber - this.headMessageNumber - 1) % this.messages.Length;
            // Example: head number 10 at headIndex 2, length 8; number 12 gives (2 + 12 - 10 - 1)
            // % 8 = 3, the second stored slot.
            message = this.messages[indexOffset];
            return true;
        }

        public void PushHead(Int32 toMessageNumberInclusive)
        {
            if (toMessageNumberInclusive < this.headMessageNumber || toMessageNumberInclusive >= this.headMessageNumber + this.messages.Length)
                throw new ArgumentOutOfRangeException("toMessageNumberInclusive");

            // Everything is acknowledged, so instead of advancing, the ring rewinds to slot 0 with
            // the acknowledged number as the new head.
            if (toMessageNumberInclusive == this.LastMessageNumber)
            {
                // Skipped when the ring is already empty at slot 0, which avoids a needless
                // Array.Clear.
                if (this.Count != 0 || this.headIndex != 0)
                {
                    this.headIndex = 0;
                    this.tailIndex = 0;
                    this.Count = 0;
                    this.headMessageNumber = toMessageNumberInclusive;
                    Array.Clear(this.messages, 0, this.messages.Length);
                }
                return;
            }

            if (toMessageNumberInclusive == this.headMessageNumber)
            {
                return;
            }

            // Example: head number 10 with messages 11 to 15 stored; PushHead(12) clears 2 slots
            // and leaves head number 12 with Count 3.
            var deletedCount = toMessageNumberInclusive - this.headMessageNumber;
            for (var i = 0; i < deletedCount; i++)
            {
                var index = (this.headIndex + i) % this.messages.Length;
                this.messages[index] = null;
            }

            this.headIndex = (this.headIndex + deletedCount) % this.messages.Length;
            this.headMessageNumber += deletedCount;
            this.Count -= deletedCount;
        }

        public Boolean InBounds(Int32 messageNumber)
        {
            // Inclusive on both ends: from the last acknowledged number to the last stored one.
            return messageNumber >= this.FirstMessageNumber && messageNumber <= this.LastMessageNumber;
        }

        public void Reset()
        {
            // Same starting state as the constructor, but any grown array is kept.
            Array.Clear(this.messages, 0, this.messages.Length);
            this.headIndex = 0;
            this.tailIndex = 0;
            this.Count = 0;
            this.headMessageNumber = 0;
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
            return string.Format("count: {0}, first: {1}, last: {2}, capacity: {3}", this.Count, this.FirstMessageNumber, this.LastMessageNumber, this.messages.Length);
        }
        #endregion
    }
}
