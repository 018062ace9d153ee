/*
 * Turns the left or right spark particle systems on while this body touches a collider whose
 * shared material equals wallMaterial. OnCollisionEnter picks the side from where the first
 * contact lies in local space. OnCollisionStay then plays or stops the chosen systems depending on
 * how fast and how glancing the contact is. OnCollisionExit stops both systems and clears both
 * side flags.
 */
using UnityEngine;

public class SparkManager : MonoBehaviour {

    public ParticleSystem leftSparkles;
    public ParticleSystem rightSparkles;

    private bool leftSparklesOn = false;
    private bool rightSparklesOn = false;

    private PhysicMaterial wallMaterial;

	void Start () {

        StopSparkles();
	}

    void PlaySparkles()
    {
        if (rightSparklesOn)
        {
            rightSparkles.Play();
        }

        if (leftSparklesOn)
        {
            leftSparkles.Play();
        }   
    }
    void StopSparkles()
    {
        rightSparkles.Stop();
        leftSparkles.Stop();
        
    }

    void OnCollisionEnter(Collision collInfo)
    {

        Vector3 localCollisionPoint = transform.InverseTransformPoint(collInfo.contacts[0].point);

        // Contacts more than 0.5 units right of the local center light the right side, and
        // contacts at or beyond -0.5 light the left. Points in between light neither.
        if (localCollisionPoint.x > 0.5f && collInfo.collider.sharedMaterial == wallMaterial)
        {
            rightSparklesOn = true;
        }
        else
            if (collInfo.contacts.Length > 0 &&
            localCollisionPoint.x <= -0.5f &&
            collInfo.collider.sharedMaterial == wallMaterial)
        {
            leftSparklesOn = true;
        }
    }

    void OnCollisionExit(Collision collInfo)
    {
        if (collInfo.collider != null && 
            collInfo.collider.sharedMaterial == wallMaterial)
        {
            StopSparkles();
            rightSparklesOn = false;
            leftSparklesOn = false;
        }
    }

    void OnCollisionStay(Collision collInfo)
    {
        if (collInfo.collider != null &&
            collInfo.collider.sharedMaterial == wallMaterial)
        {
            UpdateSparkles(collInfo, 10f);
        }
    }

    float UpdateSparkles(Collision collInfo, float factor)
    {
        float angle = 0f;

        if (collInfo.contacts.Length > 0)
        {
            // angle is 0 for a head-on hit, where the normal is parallel to the velocity, and 1
            // for a pure scrape.
            angle = 1f - Mathf.Abs(Vector3.Dot(collInfo.contacts[0].normal, collInfo.relativeVelocity.normalized));
        }

        // Example: speed 8, angle 0.5 and factor 10 give 8 / 10 * 0.5 = 0.4, which is above 0.3,
        // so the sparks play.
        float velocity = Mathf.Clamp01(collInfo.relativeVelocity.magnitude / factor * angle);

        if (velocity > 0.3f)
        {
            PlaySparkles();
        }
        else
        {
            StopSparkles();
        }

        return velocity;
    }
}
