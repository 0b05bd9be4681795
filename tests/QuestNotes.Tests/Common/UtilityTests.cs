/*
 * Checks two task and enum helpers. Sequence runs functions returning Task<bool> one at a time and
 * stops at the first false. ToEnum reads a number or a name, ignoring case, and gives 0 for an
 * unknown name.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuestNotesCommon.Command;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Utility;
using Xunit;

namespace QuestNotes.Tests.Common
{
    public class UtilityTests
    {
        // EventManagerBase.Invoke(invokers) / StatusChangeEventInvoker.Invoke: one after another, a false stops the rest
        [Fact]
        public void SequenceStopsAtTheFirstFalse()
        {
            var called = new List<int>();
            var result = new List<Func<Task<bool>>>
            {
                () => { called.Add(1); return TaskUtility.True; },
                () => { called.Add(2); return TaskUtility.False; },
                () => { called.Add(3); return TaskUtility.True; },
            }.Sequence();

            // Every task here is already complete, so the result is complete as soon as Sequence
            // returns. The third function is never called.
            Assert.True(result.IsCompleted);
            Assert.False(result.Result);
            Assert.Equal(new[] { 1, 2 }, called);
        }

        [Fact]
        public void SequenceStartsTheNextOnlyWhenThePreviousHasEnded()
        {
            var first = new TaskCompletionSource<bool>();
            var called = new List<int>();
            var result = TaskUtility.Sequence(new List<Func<Task<bool>>>
            {
                () => { called.Add(1); return first.Task; },
                () => { called.Add(2); return TaskUtility.True; },
            });

            // The second function has not run, because the first task is still pending.
            Assert.Equal(new[] { 1 }, called);
            Assert.False(result.IsCompleted);

            first.SetResult(true);

            // The test expects the second step to have run by the time SetResult returns, before
            // Result is read.
            Assert.Equal(new[] { 1, 2 }, called);
            Assert.True(result.Result);
        }

        [Fact]
        public void ToEnumReadsANumberOrAName()
        {
            Assert.Equal(CommandInvokeType.Compact, 3.ToEnum<CommandInvokeType>());
            Assert.Equal(CommandInvokeType.OwnWithQuest, EnumUtility.ToEnum<CommandInvokeType>("OwnWithQuest"));
            // "strength" matches Strength, so name matching ignores case.
            Assert.Equal(TutorialType.Strength, "strength".ToEnum<TutorialType>());
            // Class.GetTutorial: an unknown name gives 0 (no tutorial)
            Assert.Equal(0, (int)"ClassUnknown".ToEnum<TutorialType>());
        }
    }
}
