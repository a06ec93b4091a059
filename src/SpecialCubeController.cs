using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using LitJson;



public class SpecialCubeController : MonoBehaviour
{

	// if it comes into the box
	bool isComeIntoBox;
	// velocity
	float moveSpeed = 7.5f;
	// start point
	Vector3 startPoint;


	
	// Start is called before the first frame update
	void Start()
    {
        // The start point is a fixed position, not read from this object's transform.
        startPoint = new Vector3 (0, 1.12f, -4);

    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
