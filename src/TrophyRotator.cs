using UnityEngine;

[RequireComponent (typeof (Trophy))]
public class TrophyRotator : MonoBehaviour {
    private float totalRotation = 0f;
    private bool mustRotate = false;
    private float rotationSpeed = Mathf.PI;// half a turn per second

    public void StartRotating()
    {
        mustRotate = true;
    }

	// Update is called once per frame
	void Update () {
        if (mustRotate)
        {
            float rot = rotationSpeed * Time.deltaTime;
            totalRotation += rot;
            // Trims the last step so the piece turns exactly PI radians: if the total reaches
            // 3.20, about 0.058 is cut off.
            float diff = Mathf.Max(totalRotation - Mathf.PI, 0);
            float realRot = rot - diff;
            // apply rotation and correct rotation is diff != 0
            this.gameObject.transform.RotateAroundLocal(new Vector3(0f, 1f, 0f), realRot);
            if (diff != 0f)
                Destroy(this);
        }
	}
}
