// Stand-in for the Unity engine: the player loop. The player program calls RunFrame once per frame.
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private const float MaximumDeltaTime = 1f / 3f;

        private static readonly MainThreadContext s_Context = new MainThreadContext();
        private static double s_LastFrameRealtime = -1;
        private static bool s_InFrame;
        private static bool s_QuitPending;

        public static bool QuitRequested { get; private set; }

        public static void Initialize()
        {
            s_Context.MainThreadId = Thread.CurrentThread.ManagedThreadId;
            if (SynchronizationContext.Current != s_Context)
                SynchronizationContext.SetSynchronizationContext(s_Context);
            if (s_LastFrameRealtime < 0)
                s_LastFrameRealtime = Time.realtimeSinceStartup;
        }

        public static void RunFrame()
        {
            Initialize();
            double now = Time.realtimeSinceStartup;
            float delta = (float)Math.Min(now - s_LastFrameRealtime, MaximumDeltaTime);
            s_LastFrameRealtime = now;
            Frame(delta, 0f);
        }

        public static void RunFrame(float deltaTime)
        {
            Initialize();
            Frame(deltaTime, deltaTime);
            s_LastFrameRealtime = Time.realtimeSinceStartup;
        }

        private static void Frame(float delta, float realtimeStep)
        {
            if (s_InFrame)
                throw new InvalidOperationException("EngineLoop.RunFrame cannot be called from inside a frame.");
            s_InFrame = true;
            try
            {
                // This frame has no fixed-step stage, so FixedUpdate and physics never run here,
                // unlike Unity's player loop, which runs them before Update.
                Time.Advance(delta, realtimeStep);
                SceneManagement.SceneManager.ProcessPendingLoads();
                s_Context.Pump();
                Lifecycle.RunStarts();
                Lifecycle.RunUpdates(false);
                Coroutines.ResumeAfterUpdate();
                Coroutines.RunInvokes();
                Lifecycle.RunUpdates(true);
                Canvas.ForceUpdateCanvases();
                Coroutines.ResumeEndOfFrame();
                Lifecycle.ProcessPendingDestroys();
                Lifecycle.Compact();
            }
            finally
            {
                s_InFrame = false;
            }
            if (s_QuitPending)
                Shutdown();
        }

        // A prefab the player places in its boot scene: there the object and the objects its scripts' fields name carry
        // exactly the components put on them, not whatever the game's code asks of a blank placeholder.
        public static void PlaceInScene(GameObject prefab)
        {
            prefab.m_IsBlank = false;
            foreach (var script in prefab.GetComponents<MonoBehaviour>())
            {
                for (var t = script.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var named = Cloner.IsSerialized(field, false) ? field.GetValue(script) as Object : null;
                        var go = named is Component ? ((Component)named).m_GameObject : named as GameObject;
                        for (var o = go == null ? null : go.m_Transform; o != null && o != prefab.m_Transform; o = o.m_Parent)
                            o.m_GameObject.m_IsBlank = false;
                    }
                }
            }
        }

        public static void Quit()
        {
            if (QuitRequested)
                return;
            QuitRequested = true;
            if (s_InFrame)
                s_QuitPending = true;
            else
                Shutdown();
        }

        private static void Shutdown()
        {
            s_QuitPending = false;
            Lifecycle.Broadcast("OnApplicationQuit", null);
            PlayerPrefs.Save();
            Lifecycle.DestroyScene(false);
        }

        public static void Reset()
        {
            Lifecycle.DestroyScene(false);
            Lifecycle.Clear();
            Coroutines.Clear();
            Resources.Clear();
            SceneManagement.SceneManager.Clear();
            s_Context.Clear();
            Time.Reset();
            s_LastFrameRealtime = Time.realtimeSinceStartup;
            QuitRequested = false;
            s_QuitPending = false;
        }

        private sealed class MainThreadContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<Action> m_Queue = new ConcurrentQueue<Action>();
            internal int MainThreadId;

            public override void Post(SendOrPostCallback d, object state)
            {
                this.m_Queue.Enqueue(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread.ManagedThreadId == this.MainThreadId)
                {
                    d(state);
                    return;
                }
                Exception error = null;
                using (var done = new ManualResetEventSlim())
                {
                    this.m_Queue.Enqueue(() =>
                    {
                        try
                        {
                            d(state);
                        }
                        catch (Exception e)
                        {
                            error = e;
                        }
                        finally
                        {
                            done.Set();
                        }
                    });
                    done.Wait();
                }
                if (error != null)
                    throw new AggregateException(error);
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }

            internal void Pump()
            {
                int count = this.m_Queue.Count;
                Action callback;
                while (count-- > 0 && this.m_Queue.TryDequeue(out callback))
                {
                    try
                    {
                        callback();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }

            internal void Clear()
            {
                Action ignored;
                while (this.m_Queue.TryDequeue(out ignored))
                {
                }
            }
        }
    }
}
