/*
 * Tests TimestampedValue, TimestampedMessage and TimestampedVersion: when a time stamp moves, how
 * a bounded message list keeps its latest entries while the count goes on, how Merge combines a
 * count, a time and two message lists, that CopyTo in both directions at once finishes, and the
 * text of unset values.
 */
using System;
using System.Linq;
using System.Threading;
using Xunit;

namespace EVTAVAN.ARC.Engine.Tests
{
    public class TimestampedTests
    {
        [Fact]
        public void CountersTimestampOnlyRealChangesAndMessageListsKeepTheLatest()
        {
            var counter = new TimestampedValue<int>(0);
            // The stamp stays at DateTime.MinValue until the value first changes.
            Assert.Equal(DateTime.MinValue, counter.TimeStamp);
            counter.Value = 5;
            DateTime changed = counter.TimeStamp;
            // The 20 ms pause would let a second stamp differ, so an equal stamp shows that
            // setting the same value again is no change.
            Thread.Sleep(20);
            counter.Value = 5;
            Assert.Equal(changed, counter.TimeStamp);
            Assert.NotEqual(DateTime.MinValue, changed);

            // With a capacity of 2, three adds count 3 but keep only e2 and e3; CopyTo copies both
            // the count and the kept list.
            var errors = new TimestampedMessage(2);
            errors.Add("e1");
            errors.Add("e2");
            errors.Add("e3");
            var copy = new TimestampedMessage();
            errors.CopyTo(copy);

            Assert.Equal(3, copy.Value);
            Assert.Equal(new[] { "e2", "e3" }, copy.MessageList.Select(m => m.Value));
            // Reset empties the source only; the copy keeps its own two messages.
            errors.Reset();
            Assert.Equal(0, errors.Value);
            Assert.Empty(errors.MessageList);
            Assert.Equal(2, copy.MessageList.Count);
        }

        [Fact]
        public void MergeAddsCountsKeepsTheLaterTimeAndOrdersMessagesByTime()
        {
            var station = new TimestampedMessage();
            var device = new TimestampedMessage();
            station.Add("s1");
            Thread.Sleep(20);
            device.Add("d1");
            Thread.Sleep(20);
            station.Add("s2");
            DateTime later = station.TimeStamp;

            // Merging an empty message must change nothing. Merging device then adds its count, 2
            // + 1 = 3, keeps the later stamp of s2, and sorts the lists by time; the pauses make
            // the three times differ.
            station.Merge(new TimestampedMessage());
            station.Merge(device);

            Assert.Equal(3, station.Value);
            Assert.Equal(later, station.TimeStamp);
            Assert.Equal(new[] { "s1", "d1", "s2" }, station.MessageList.Select(m => m.Value));
        }

        [Fact]
        public void CopiesBetweenTwoMessagesInBothDirectionsAtOnceFinish()
        {
            var a = new TimestampedMessage();
            var b = new TimestampedMessage();
            a.Add("a");
            b.Add("b");

            // Each thread copies one message into the other 20000 times in opposite directions; if
            // the locks taken by CopyTo ever wait on each other, the joins time out and the test
            // reports "deadlock".
            var one = new Thread(() => { for (int i = 0; i < 20000; i++) a.CopyTo(b); }) { IsBackground = true };
            var two = new Thread(() => { for (int i = 0; i < 20000; i++) b.CopyTo(a); }) { IsBackground = true };
            one.Start();
            two.Start();

            Assert.True(one.Join(20000) && two.Join(20000), "deadlock");
        }

        [Fact]
        public void TextOfAnUnsetVersionAndOfANullMessageHasNoValue()
        {
            // An unset version prints nothing after "Version : ", and a message holding only null
            // ends its text with a newline.
            Assert.EndsWith(" Version : ", new TimestampedVersion().ToString());
            var messages = new TimestampedMessage();
            messages.Add(null);
            Assert.EndsWith("Version : \n", messages.ToString());
        }
    }
}
