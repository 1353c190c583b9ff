/*
 * A frame-driven list of steps: each call to Next runs the current step, which says whether to
 * wait, go on now, go on next frame or stop. EventQueueHandler calls Next once per frame on every
 * running sequence and drops it once IsComplete is set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SequenceOfAction : List<SequenceOfAction.QAction> {
    /// <summary>
    /// Name-keyed values that steps of one sequence share; GetContext yields null when the stored
    /// value is not a T.
    /// </summary>
    Dictionary<string, object> _context = new Dictionary<string, object>();

    public EventWrapper evt;
    public int index { get; private set; }

    public bool IsComplete { get; private set; }


    Func<bool> _isBreak;

    public SequenceOfAction() {
        index = 0;
        IsComplete = false;
    }

    public void SetContext<T>(string name, T value) where T : class {
        _context.AddOrUpdate(name, value);
    }

    public T GetContext<T>(string name) where T : class {
        return _context.GetValueOrDefault(name) as T;
    }

    public delegate ActionStatus QAction();
    public enum ActionStatus {
        Next,
        NextFrame,
        Pending,
        Break
    }

    public static QAction Delay(float delay) {
        float startTIme = -1;
        return () => {
            // The clock starts on the step's first run, so e.g. Delay(0.5) first run at time 10
            // waits until 10.5.
            if (startTIme < 0) {
                startTIme = Time.time;
            }
            if (Time.time - startTIme < delay) {
                return ActionStatus.Pending;
            } else {
                return ActionStatus.NextFrame;
            }
        };
    }

    public static QAction While(Func<bool> func) {
        return () => {
            if (!func()) {
                return ActionStatus.NextFrame;
            }
            return ActionStatus.Pending;

        };
    }

    public static Func<SequenceOfAction> Empty() {
        return () => new SequenceOfAction();
    }

    public SequenceOfAction SetEvent(EventWrapper e) {
        evt = e;
        return this;
    }

    /// <summary>
    /// Returns false only while a step is Pending. A Next status advances and runs the following
    /// step in the same call; NextFrame advances and returns; a Break status or a true break
    /// predicate completes the sequence.
    /// </summary>
    public bool Next() {
        if (_isBreak != null) {
            if (_isBreak()) {
                Break();
                return true;
            }
        }

        if (index >= Count) {
            IsComplete = true;
        }

        if (IsComplete) {
            return true;
        }

        if (this[index] != null) {
            var status = this[index]();
            if (status == ActionStatus.Pending) {
                return false;
            } else if (status == ActionStatus.Break) {
                Break();
                return true;
            }

            index++;
            if (index >= Count) {
                IsComplete = true;
            }
            if (status == ActionStatus.Next) {
                return Next();
            }

        }

        return true;

    }

    public void Break() {
        IsComplete = true;
    }

    public SequenceOfAction Break(Func<bool> predicate) {
        _isBreak = predicate;
        return this;
    }
}
