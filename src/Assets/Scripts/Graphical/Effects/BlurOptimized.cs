using UnityEngine;

namespace Ixvalin.Graphical.Effects
{
	// Blur image effect of a camera: blurs what the camera renders by blurSize with blurShader.
	// Nothing renders here, so the effect keeps its settings and its enabled state.
	public sealed class BlurOptimized : MonoBehaviour
	{
		public Shader blurShader;

		/// <summary>
		/// No range is enforced here.
		/// </summary>
		public float blurSize;
	}
}
