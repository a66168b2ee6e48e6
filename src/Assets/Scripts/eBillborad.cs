/*
 * Turns the object toward the main camera every frame, then zeroes chosen components of the
 * resulting local rotation quaternion according to _type. It can instead ease back to a rest
 * rotation of 180 degrees about Y. Awake switches billboarding on, OnBillborad toggles between
 * following the camera and easing back, and ReSet snaps to the rest rotation and stops both.
 */
using UnityEngine;

public class eBillborad : MonoBehaviour {

    public enum BillboradType
    {
        X,
        Y,
        Z,
        XY,
        YZ,
        XZ,
        XYZ
    }


    private bool isBillborad = false;
    private bool isRestRot = false;
    public BillboradType _type = BillboradType.Y;
    private Transform cameraTransform;

    private Quaternion restRotation = Quaternion.identity;


    /// <summary>
    /// true resumes facing the camera and cancels any easing back; false stops facing and starts
    /// the eased return handled in Update.
    /// </summary>
    public void OnBillborad(bool enable )
    {
        isBillborad = enable;
        isRestRot = !enable;
        Debug.LogError("Enable:" + enable);
    }

	void Awake () {
        // Camera.main is read once here, so the camera found at Awake is the one followed
        // afterwards.
        cameraTransform = Camera.main.transform;
        restRotation.eulerAngles = new Vector3(0, 180, 0);
        isBillborad = true;
    }
	// Use this for initialization
	public void Start () {
        this.transform.LookAt(Camera.main.transform);
	}

    public void ReSet()
    {
        Debug.Log("ReSet");
        // Sets world Euler angles, whereas the easing in Update targets the local rotation.
        this.transform.eulerAngles = restRotation.eulerAngles;
        isBillborad = false;
        isRestRot = false;
    }
	
	// Update is called once per frame
	void Update () {

        /**
         * Reset Rotation
         */
        if (isRestRot) {
            // Slerp with t = deltaTime * 5 covers a share of the remaining angle each frame, about
            // 8% at 60 frames per second. The check below snaps to the exact rest rotation once
            // the Euler angles differ by less than 0.01.
            this.transform.localRotation = Quaternion.Slerp(this.transform.localRotation, restRotation, Time.deltaTime * 5);
            if(Vector3.Distance(this.transform.localRotation.eulerAngles ,restRotation.eulerAngles) < 0.01f) {
                this.transform.localRotation = restRotation;
                isRestRot = false;
            }
        }

        if(!isBillborad ) {

           return ;
        }


        this.transform.LookAt(cameraTransform.position);
        // Each case zeroes the named quaternion components of the look-at rotation. XYZ has no
        // case, so it keeps the full rotation toward the camera.
        Quaternion rotation = this.transform.localRotation;
        switch (_type)
        {
            case BillboradType.X:
                rotation.y = 0;
                rotation.z = 0;
                break;
            case BillboradType.Y:
                rotation.x = 0;
                rotation.z = 0;

                break;
            case BillboradType.Z:
                rotation.x = 0;
                rotation.y = 0;

                break;
            case BillboradType.XY:
                rotation.z = 0;

                break;
            case BillboradType.YZ:
                rotation.x = 0;

                break;
            case BillboradType.XZ:
                rotation.y = 0;

                break;
        }

        this.transform.localRotation = rotation;

        Debug.Log("Billborad");
    }
}
