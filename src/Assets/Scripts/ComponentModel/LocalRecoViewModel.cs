/*
 * A concrete, sealed recognition view model; this declaration adds only a constructor to what
 * RecognitionViewModel provides.
 */
using System;
using Ixvalin.ComponentModel.Configuration;
using Ixvalin.ComponentModel.EventSystem;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using URandom = UnityEngine.Random;

namespace Ixvalin.ComponentModel
{
    public sealed partial class LocalRecoViewModel : RecognitionViewModel
    {
        public LocalRecoViewModel()
        {
        }
    }
}
