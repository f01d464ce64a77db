using UnityEngine;
using UnityEngine.UI;

public class PlayerBehaviour : MonoBehaviour {
    [SerializeField] private float moveSpeed, jumpForce;
    Rigidbody rb;
    bool canJump;

    void Start() {
        rb = GetComponent<Rigidbody>();
    }
    // Update is called once per frame
    void Update() {
        var h = Input.GetAxis("Horizontal");
        if (h != 0) {
            // Horizontal speed is moveSpeed units a second scaled by axis input (the physics step
            // applies frame time), while the vertical velocity is kept so gravity and jumps are not
            // cancelled.
            rb.velocity = Vector3.right * moveSpeed * h + rb.velocity.y * Vector3.up;
        }
        if (canJump && Input.GetButton("Jump")) {
            rb.AddForce(Vector3.up * jumpForce);
            // Jump stays disabled until a collision with an upward contact normal sets canJump
            // again.
            canJump = false;
        }
    }


    private void OnCollisionEnter(Collision collision) {
        // Only an exactly upward first contact normal counts as ground, so sloped surfaces never
        // re-enable jumping.
        if (collision.contacts[0].normal.normalized == Vector3.up) {
            canJump = true;
        }
    }
}
