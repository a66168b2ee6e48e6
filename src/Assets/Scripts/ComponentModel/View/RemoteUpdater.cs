/*
 * Marks the updater view as obsolete with an error flag, so any code that references the type
 * fails to compile; the class has no members.
 */
namespace Ixvalin.ComponentModel.View
{
    using System;
    using Observable;
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(RemoteUpdaterViewModel))]
    [Obsolete("RemoteUpdater is deprecated", true)]
    public sealed class RemoteUpdater : UIView<RemoteUpdaterViewModel>
    {
    }
}
