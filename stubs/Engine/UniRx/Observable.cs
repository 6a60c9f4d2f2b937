// Stand-in for UniRx: hands its operators on to System.Reactive; EveryUpdate, FromCoroutine and the time operators run on the engine stand-in's frame loop.
using System;
using System.Collections;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using System.Threading;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public struct Unit
    {
        public static readonly Unit Default = default;
    }

    public static class Disposable
    {
        public static IDisposable Create(Action dispose) => System.Reactive.Disposables.Disposable.Create(dispose);
    }

    public sealed class Subject<T> : ISubject<T>, IDisposable
    {
        private readonly System.Reactive.Subjects.Subject<T> _subject = new();

        public bool HasObservers => _subject.HasObservers;

        public void OnNext(T value) => _subject.OnNext(value);

        public void OnError(Exception error) => _subject.OnError(error);

        public void OnCompleted() => _subject.OnCompleted();

        public IDisposable Subscribe(IObserver<T> observer) => _subject.Subscribe(observer);

        public void Dispose() => _subject.Dispose();
    }

    public static class Observable
    {
        private static readonly FrameScheduler _frameScheduler = new();
        private static MonoBehaviour _dispatcher;

        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => Rx.Create(subscribe);

        public static IObservable<T> Throw<T>(Exception error) => Rx.Throw<T>(error);

        public static IObservable<long> EveryUpdate() => Rx.Create<long>(observer =>
        {
            var frame = 0L;
            return OnEveryFrame(() => observer.OnNext(frame++));
        });

        public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, CancellationToken, IEnumerator> coroutine) => Rx.Create<T>(observer =>
        {
            if (!_dispatcher)
            {
                _dispatcher = new GameObject("MainThreadDispatcher").AddComponent<MonoBehaviour>();
            }

            var cancel = new CancellationTokenSource();
            _dispatcher.StartCoroutine(coroutine(observer, cancel.Token));
            return Disposable.Create(cancel.Cancel);
        });

        public static IObservable<TResult> Select<T, TResult>(this IObservable<T> source, Func<T, TResult> selector) => Rx.Select(source, selector);

        public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other) => Rx.TakeUntil(source, other);

        public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime) => Rx.Timeout(source, dueTime, _frameScheduler);

        private static IDisposable OnEveryFrame(Action onFrame)
        {
            EngineLoop.FrameActions.Add(onFrame);
            return Disposable.Create(() => EngineLoop.FrameActions.Remove(onFrame));
        }

        private sealed class FrameScheduler : LocalScheduler
        {
            public override DateTimeOffset Now => DateTimeOffset.UnixEpoch.AddSeconds(Time.time);

            public override IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
            {
                var due = Time.time + (float)dueTime.TotalSeconds;
                IDisposable subscription = null;
                subscription = OnEveryFrame(() =>
                {
                    if (Time.time >= due)
                    {
                        subscription.Dispose();
                        action(this, state);
                    }
                });
                return subscription;
            }
        }
    }
}
