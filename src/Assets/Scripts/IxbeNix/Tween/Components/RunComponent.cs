/*
 * Base for inspector-configured tween components. A subclass supplies a validity check and a Build
 * that makes a FlexiTween runner; this class applies the shared delay, tick and counter settings
 * to it and drives it from a coroutine. Run starts the runner or resumes a paused run, Pause only
 * sets a flag the coroutine polls each frame, and Stop or disabling ends the run and resets the
 * runner. Depending on the auto setting, Awake, OnEnable or Start can begin a run on its own.
 */
using System;
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;
using Object = UnityEngine.Object;

namespace IxbeNix.Tween.Components {
	public abstract class RunComponent : MonoBehaviour {
		#region Configuration Fields

		[SerializeField] protected float delay;
		[SerializeField] protected FlexiTween.TickType tick;
		[SerializeField] protected float tickSeconds;
		[SerializeField] protected int tickFrames = 1;
		[SerializeField] protected FlexiTween.CounterType counter;
		[SerializeField] protected int callCount;
		[SerializeField] protected int frameCount;
		[SerializeField] protected float timeDuration;
		[SerializeField] protected AutoTween auto;
		[SerializeField] protected bool ignoreTimeScale;

		#endregion

		#region Control Fields

		[SerializeField, HideInInspector]
		protected bool paused;
		[SerializeField, HideInInspector]
		protected bool running;

		#endregion

		#region Internal Fields

		private Coroutine _coroutine;
		private FlexiTween.Runner _runnable;

		#endregion

		#region Properties

		[CanBeNull]
		public abstract Object Target { get; }

		private FlexiTween.Runnable Runnable {
			get {
				// Built lazily on first use; Rebuild replaces it with a fresh runner.
				if (_runnable == null) Rebuild();
				return _runnable;
			}
		}

		protected abstract bool IsValid { get; }

		#endregion

		#region MonoBehaviour

		protected virtual void Awake() {
			if (auto == AutoTween.Awake) Run();
		}

		protected virtual void OnEnable() {
			if (auto == AutoTween.OnEnable) Run();
		}

		protected virtual void OnDisable() {
			Stop();
		}

		protected virtual void Start() {
			if (auto == AutoTween.Start) Run();
		}

		#endregion
 
		#region Virtual Methods

		protected IEnumerator RunCoroutine() {
			// The coroutine keeps the runner it started with, so a Rebuild takes effect on the
			// next start.
			IEnumerator runnable = Runnable;
			running = true;
			while (true) {
				if (paused) {
					yield return null;
					continue;
				}
				if (runnable.MoveNext()) {
					yield return runnable.Current;
					continue;
				}
				// Reset on completion so the same runner can run again; the handle is cleared so
				// the next Run starts a new coroutine.
				runnable.Reset();
				_coroutine = null;
				break;
			}
			running = false;
		}

		#endregion

		#region Public Methods

		public void Run() {
			if (!IsValid) throw new InvalidOperationException();
			// Refuses to start on a disabled component or an inactive object.
			if (!enabled || !gameObject.activeInHierarchy) throw new InvalidOperationException("Component is not active");
			paused = false;
			// With a coroutine already running, Run only clears paused, and the run continues
			// where it stopped.
			if (_coroutine == null) {
				_coroutine = StartCoroutine(RunCoroutine());
			}
		}

		public void Stop() {
			if (_coroutine != null) {
				StopCoroutine(_coroutine);
				Runnable.Reset();
			}
			_coroutine = null;
			running = false;
		}

		public void Pause() {
			paused = true;
		}

		public void Rebuild() {
			_runnable = Build();
			_runnable.SetDelay(delay).SetIgnoreTimeScale(ignoreTimeScale);
			switch (tick) {
				case FlexiTween.TickType.Frames:
					_runnable.SetFrameTick(tickFrames);
					break;
				case FlexiTween.TickType.Seconds:
					_runnable.SetTimeTick(tickSeconds);
					break;
				default:
					// Tick and counter values outside the listed cases throw.
					throw new ArgumentOutOfRangeException();
			}
			switch (counter) {
				case FlexiTween.CounterType.None:
					_runnable.RemoveCounter();
					break;
				case FlexiTween.CounterType.Calls:
					_runnable.SetCallCounter(callCount);
					break;
				case FlexiTween.CounterType.Frames:
					_runnable.SetFrameCounter(frameCount);
					break;
				case FlexiTween.CounterType.Seconds:
					_runnable.SetTimeCounter(timeDuration);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Unity calls Reset in the editor when the component is added or reset, to fill in
		/// defaults.
		/// </summary>
		protected abstract void Reset();
		protected abstract FlexiTween.Runner Build();

		#endregion
	}
}
