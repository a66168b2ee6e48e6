/*
 * Drives hit ripples on a shield material by keeping up to six hit points in a ring of Vector4
 * values and writing them to the shader properties _Pos_0 to _Pos_5 every frame. Hits come from
 * physics contacts when CollisionEnter is set, and otherwise from a random nearby point every 0.2
 * seconds. OnHit accepts a hit only after ReactSpeed seconds have passed since the last accepted
 * one. FadeMask lerps each stored w toward zero so that old hits fade out.
 */
using UnityEngine;

[AddComponentMenu("Forge3D/Force Field/Force Field")]
public class Forcefield_Mobile : MonoBehaviour{

        public GameObject shield;

		public bool CollisionEnter;

        // Private parameters
        private Material mat;
        private MeshFilter mesh;

        // Hit params
        private int[] shaderPropsID;
        private Vector4[] shaderProps;
        /// <summary>
        /// Sets the number of ring slots and shader properties. A seventh accepted hit wraps around
        /// and overwrites the slot written longest ago.
        /// </summary>
        private int interpolators = 6; // >= hit count
        
        private int curProp;
        private float curTime;
        public float DecaySpeed = 2;
        public float ReactSpeed = 0.1f;

		private float autoTime;//测试

        void Start ()
		{      
            mat = shield.GetComponent<Renderer>().material;
            mesh = shield.GetComponent<MeshFilter>();
                                   
            shaderPropsID = new int[interpolators];
            for (int i = 0; i < interpolators; i++) { shaderPropsID[i] = Shader.PropertyToID("_Pos_" + i); }			
			shaderProps = new Vector4[interpolators];
		}

		void OnCollisionEnter(Collision collisionInfo)
		{
			if (CollisionEnter) {
				foreach (ContactPoint contact in collisionInfo.contacts) {
                    OnHit(contact.point);
                }	
			}  
        }

        public void OnHit (Vector3 hitPoint, float hitAlpha = 1)
		{
                if (curTime >= ReactSpeed) {
                    Vector4 pos = mesh.transform.InverseTransformPoint(hitPoint);
                    pos.w = Mathf.Clamp(hitAlpha, 0, 1);
                    shaderProps[curProp] = pos;
                    curTime = 0;
                    curProp++;
                    if (curProp == interpolators) { curProp = 0; }
                }
		}

        void FadeMask ()
		{				
				for (int i = 0; i < interpolators; i++) {					
				Vector4 pos = shaderProps[i];
                pos.w = 0;
				shaderProps[i] = Vector4.Lerp(shaderProps[i], pos, Time.deltaTime * DecaySpeed);
					
				mat.SetVector(shaderPropsID[i], shaderProps[i]);
				}			
		}

        void Update ()
        {
            curTime += Time.deltaTime;
			autoTime += Time.deltaTime;
			if (!CollisionEnter && autoTime >= 0.2f) {
				autoTime = 0;

				Vector3 randomPoint =transform.position;
				randomPoint.x+=Random.Range(-80,80);
				randomPoint.y+=Random.Range(-80,80);
				randomPoint.z+=Random.Range(-80,80);
				OnHit(randomPoint);
			}
            FadeMask();
        }
}
