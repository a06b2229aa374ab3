using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    [SerializeField] Transform target;
    [SerializeField] float followSpeed = 2f;
    

    // Start is called before the first frame update
    void Start()
    {
        target = PlayerNeuron.Instance.gameObject.transform;
    }

    // Update is called once per frame
    void Update()
    {
        // Keeps z at -20 so the camera stays in front of the 2D scene. With followSpeed 2 at 60
        // fps, t is about 0.033, closing roughly 3% of the gap each frame.
        Vector3 targetCameraPos = new Vector3(target.position.x, target.position.y, -20f);
        transform.position = Vector3.Slerp(transform.position, targetCameraPos, followSpeed * Time.deltaTime);

        // After the first frame it follows the player's currentNeuron rather than the PlayerNeuron
        // object.
        target = PlayerNeuron.Instance.currentNeuron.transform;
    }
}
