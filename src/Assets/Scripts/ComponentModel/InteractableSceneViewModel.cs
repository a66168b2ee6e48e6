/*
 * Turns touch drags on the main camera's screen into rotation, translation and scaling of this
 * object, within the limits set by the four abstract capability flags. One finger rotates. Two
 * fingers pan by the first finger's motion and scale by the change in finger spread. The axes and
 * signs depend on whether the target is tracked or lost, on which device camera is active, and on
 * the platform. The handler stays attached to the touch manager only while the component is
 * enabled and the app is not paused. A reset command animates the object back only after a touch
 * has changed it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ixvalin.ComponentModel.EventSystem;
using Ixvalin.Video;
using TouchScript;
using TouchScript.Gestures;
using TouchScript.Hit;
using UnityEngine;
using UnityEngine.SceneManagement;
using Vuforia;

// ReSharper disable once CheckNamespace
namespace Ixvalin.ComponentModel
{
    public abstract class InteractableSceneViewModel : SceneViewModel
    {
        /// <summary>
        /// Checked on every touch move and before every subscribe or unsubscribe; when false, no
        /// touch handler is ever attached.
        /// </summary>
        public abstract bool Interactable { get; }

        public abstract bool Translatable { get; }

        public abstract bool Zoomable { get; }

        public abstract bool Rotatable { get; }

        protected InteractableSceneViewModel()
        {
        }

        /// <summary>
        /// Reads every active touch, not just the ones in args, and picks the gesture by their
        /// count, so three or more fingers do nothing.
        /// </summary>
        private void OnTouchesMoved(object sender, TouchEventArgs args)
        {
            if (!Interactable) return;
            var touchPoints = TouchManager.Instance.ActiveTouches;
            switch (touchPoints.Count)
            {
                case 1:
                    if (!Rotatable)  break;
                    var point = touchPoints[0];
                    // This is the finger's frame delta in viewport units (0 to 1 across the
                    // screen), so rotation speed does not depend on screen resolution.
                    var euler = Camera.main.ScreenToViewportPoint(point.Position) -
                                   Camera.main.ScreenToViewportPoint(point.PreviousPosition);
                    var threshold = 0.005f;
                    // Components under 0.005 of the viewport are dropped as jitter, so a mostly
                    // horizontal drag turns about one axis only.
                    if (Mathf.Abs(euler.x) < threshold) euler.x = 0;
                    if (Mathf.Abs(euler.y) < threshold) euler.y = 0;
                    // One full screen width of drag equals one full turn, so a delta of 0.01
                    // becomes 3.6 degrees.
                    euler = euler*360;
                      // Other Vuforia states rotate nothing, but the viewport position and the
                      // transformed flag below are still updated.
                      switch (VuforiaState)
                    {
                        // While tracked, horizontal drag turns around world up and vertical drag
                        // turns around the camera's right axis.
                        case VuforiaState.Tracked:
                            switch (CameraDirection)
                            {
                                case CameraDevice.CameraDirection.CAMERA_DEFAULT:
                                case CameraDevice.CameraDirection.CAMERA_BACK:
                                    transform.Rotate(Camera.main.transform.right, euler.y, Space.World);
                                    transform.Rotate(Vector3.up, -euler.x, Space.World);
                                    break;
                                // For the front camera, horizontal drag turns around negated world
                                // up, and on Android vertical drag also turns the opposite way.
                                case CameraDevice.CameraDirection.CAMERA_FRONT:
                                    if (Application.platform == RuntimePlatform.Android)
                                    {
                                        transform.Rotate(-Camera.main.transform.right, euler.y, Space.World);
                                    }
                                    else
                                    {
                                        transform.Rotate(Camera.main.transform.right, euler.y, Space.World);
                                    }
                                    transform.Rotate(-Vector3.up, -euler.x, Space.World);
                                    break;
                            }
                            break;
                        // While lost, horizontal drag turns around the camera's up axis instead of
                        // world up, so the spin follows the screen.
                        case VuforiaState.Lost:
                            switch (CameraDirection)
                            {
                                case CameraDevice.CameraDirection.CAMERA_DEFAULT:
                                case CameraDevice.CameraDirection.CAMERA_BACK:
                                    transform.Rotate(Camera.main.transform.right, euler.y, Space.World);
                                    transform.Rotate(Camera.main.transform.up, -euler.x, Space.World);
                                    break;
                                case CameraDevice.CameraDirection.CAMERA_FRONT:
                                    if (Application.platform == RuntimePlatform.Android)
                                    {
                                        transform.Rotate(Camera.main.transform.right, -euler.y, Space.World);
                                        transform.Rotate(Camera.main.transform.up, -euler.x, Space.World);
                                    }
                                    else
                                    {
                                        transform.Rotate(Camera.main.transform.right, euler.y, Space.World);
                                        transform.Rotate(-Camera.main.transform.up, -euler.x, Space.World);
                                    }
                            
                                    break;
                            }
                            
                            break;
                    }
                    // The transformed flag is what OnReset checks before it animates the object
                    // back.
                    viewportPosition = Camera.main.WorldToViewportPoint(transform.position);
                    transformed = true;
                    break;
                // With two fingers, pan and zoom can both apply in the same frame.
                case 2:
                    if (Translatable)
                    {
                        // Only the first finger's motion drives the pan.
                        var translate = Camera.main.ScreenToViewportPoint(touchPoints[0].Position) -
                                        Camera.main.ScreenToViewportPoint(touchPoints[0].PreviousPosition);
                        // Pans under 0.01 of the viewport per frame are ignored. Larger ones are
                        // scaled by 300 and applied in camera space, so a 0.02 horizontal move
                        // shifts the object 6 units along the camera's right axis.
                        if (translate.magnitude > .01f)
                        {
                            translate = translate*300f;
                            switch (VuforiaState)
                            {
                                case VuforiaState.Tracked:
                                    switch (CameraDirection)
                                    {
                                        case CameraDevice.CameraDirection.CAMERA_DEFAULT:
                                        case CameraDevice.CameraDirection.CAMERA_BACK:
                                            transform.Translate(translate, Camera.main.transform);
                                            break;
                                        // The front camera flips the vertical component on Android
                                        // and the horizontal one elsewhere; the lost state below
                                        // uses the same rules.
                                        case CameraDevice.CameraDirection.CAMERA_FRONT:
                                            if (Application.platform == RuntimePlatform.Android)
                                            {
                                                translate.y *= -1;
                                            }
                                            else
                                            {
                                                translate.x *= -1;
                                            }
                                            transform.Translate(translate, Camera.main.transform);
                                            break;
                                    }
                                    break;
                                case VuforiaState.Lost:
                                    switch (CameraDirection)
                                    {
                                        case CameraDevice.CameraDirection.CAMERA_DEFAULT:
                                        case CameraDevice.CameraDirection.CAMERA_BACK:
                                            transform.Translate(translate, Camera.main.transform);
                                            break;
                                        case CameraDevice.CameraDirection.CAMERA_FRONT:
                                            if (Application.platform == RuntimePlatform.Android)
                                            {
                                                translate.y *= -1;
                                            }
                                            else
                                            {
                                                translate.x *= -1;
                                            }
                                            transform.Translate(translate, Camera.main.transform);
                                            break;
                                    }
                                    break;
                            }
                        }
                    }
                    if (Zoomable)
                    {
                        // The scale change is the growth in finger spread. A spread going from
                        // 0.30 to 0.35 gives 0.05, which passes the 0.01 threshold and multiplies
                        // the scale by 1 + 0.05 × 4 = 1.2; the matching pinch gives 0.8.
                        var scale = Vector3.Distance(Camera.main.ScreenToViewportPoint(touchPoints[0].Position),
                            Camera.main.ScreenToViewportPoint(touchPoints[1].Position)) -
                                    Vector3.Distance(
                                        Camera.main.ScreenToViewportPoint(touchPoints[0].PreviousPosition),
                                        Camera.main.ScreenToViewportPoint(touchPoints[1].PreviousPosition));
                        if (Mathf.Abs(scale) > .01f)
                        {
                            transform.localScale = transform.localScale*(1 + scale*4);
                        }
                    }
                    viewportPosition = Camera.main.WorldToViewportPoint(transform.position);
                    transformed = true;
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Does nothing until a touch has moved the object. Running coroutines are stopped first,
        /// so an earlier reset animation cannot fight the new one. A tracked target lerps to its
        /// original pose and any other state lerps to the overlay pose. Children receive
        /// OnResetTarget, and no receiver is required.
        /// </summary>
        [EventCallback(ApplicationCommand.ResetTarget)]
        protected virtual void OnReset()
        {
            if (!transformed) return;
            StopAllCoroutines();
            IEnumerator resetCoroutine;
            switch (VuforiaState)
            {
                case VuforiaState.Tracked:
                    resetCoroutine = LerpToOriginal();
                    break;
                default:
                    resetCoroutine = LerpToOverlay();
                    break;
            }
            StartCoroutine(resetCoroutine);
            BroadcastMessage("OnResetTarget", SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// If there is no touch manager, the object simply stays non-interactive.
        /// </summary>
        protected virtual void OnEnable()
        {
            if (!Interactable) return;
            if (TouchManager.Instance == null) return;
            TouchManager.Instance.TouchesMoved += OnTouchesMoved;
        }

        protected virtual void OnDisable()
        {
            if (!Interactable) return;
            if (TouchManager.Instance == null) return;
            TouchManager.Instance.TouchesMoved -= OnTouchesMoved;
        }

        /// <summary>
        /// Unsubscribes while the app is paused, even though the component stays enabled.
        /// </summary>
        [EventCallback(ApplicationEvent.Paused)]
        protected virtual void OnPaused()
        {
            if (!Interactable) return;
            if (TouchManager.Instance == null) return;
            TouchManager.Instance.TouchesMoved -= OnTouchesMoved;
        }

        /// <summary>
        /// Removing before adding leaves exactly one subscription, since OnEnable may already have
        /// attached the handler. A disabled component stays unsubscribed here and attaches in
        /// OnEnable instead.
        /// </summary>
        [EventCallback(ApplicationEvent.Resumed)]
        protected virtual void OnResumed()
        {
            if (!Interactable) return;
            if (TouchManager.Instance == null) return;
            if (!enabled) return;
            TouchManager.Instance.TouchesMoved -= OnTouchesMoved;
            TouchManager.Instance.TouchesMoved += OnTouchesMoved;
        }
    }
}
