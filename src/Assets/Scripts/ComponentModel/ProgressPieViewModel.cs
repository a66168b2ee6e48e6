/*
 * Loading view model that also tracks scene download progress. The download progress event writes
 * Progress through its private setter, and differences under float.Epsilon raise no notification.
 */
using System;
using Ixvalin.ComponentModel.EventSystem;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace Ixvalin.ComponentModel
{
    public sealed class ProgressPieViewModel : LoadingSceneViewModel
    {
        private float _progress;

        public ProgressPieViewModel()
        {
        }

        public float Progress
        {
            get { return _progress; }
            [EventCallback(ApplicationEvent.DownloadSceneProgressChanged)]
            private set
            {
                if (Math.Abs(_progress - value) < float.Epsilon) return;
                _progress = value;
                OnPropertyChanged();
            }
        }
    }
}
