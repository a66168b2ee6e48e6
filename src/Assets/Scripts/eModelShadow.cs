/*
 * Keeps this object under followTransform horizontally while holding the local height it started
 * with. A helper GameObject sharing its parent and rotation converts the target's world position
 * into that parent's local space each frame.
 */
using UnityEngine;

public class eModelShadow : MonoBehaviour {

    public Transform followTransform;

    private Vector3 pos;
    private float y ;

    private GameObject shadowHelp ;

    private void Start()
    {
        shadowHelp = new GameObject();
        shadowHelp.transform.parent = transform.parent;
        shadowHelp.transform.rotation = transform.rotation;
        pos = transform.localPosition;
        y = pos.y;
    }

	
	// Update is called once per frame
	void Update ()
    {
        if(followTransform != null) { 
            shadowHelp.transform.position = followTransform.position;
            pos = shadowHelp.transform.localPosition;
            pos.y = y;
        }
        // With no target, the last computed position is applied again.
        transform.localPosition = pos;
	}
}
