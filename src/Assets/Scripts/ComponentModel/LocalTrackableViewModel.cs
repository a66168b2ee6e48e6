/*
 * A concrete trackable view model that adds nothing beyond TrackableViewModel's behaviour.
 */
using Ixvalin.ComponentModel.EventSystem;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace Ixvalin.ComponentModel
{
    public class LocalTrackableViewModel : TrackableViewModel
    {
        public LocalTrackableViewModel()
        {
        }
    }
}
