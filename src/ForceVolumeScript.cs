using UnityEngine;

public class ForceVolumeScript : MonoBehaviour {

    public GameObject m_ForceEngineRef;         // Affect by wherever we actually get this?
    public float m_DotTolerance=0.2f;       // How opposed or inline "right" has to be with it's trajectory to push it out? (Toggle via AngularMomentum??)
    public float m_Force = 150.0f;
    private ParticleEmitter m_Emitter;
    private float m_DefaultEmission;


	void Start () {

        m_Emitter = transform.GetComponentInChildren<ParticleEmitter>();
        if (m_Emitter)
        {
            m_DefaultEmission = m_Emitter.maxEmission;
        }



	}

    // Affect it via collider tests!
    void OnTriggerStay(Collider other)
    {

        if (!other.rigidbody)
            return; // No massless things? anymore

        float effectiveForce = m_Force;

        // Update the effect strength with the m_ForceEngine's angular velocity, if it's present
        if (m_ForceEngineRef && m_ForceEngineRef.rigidbody)
        {
            // Force scales with the engine's spin; a still engine gives zero push. E.g. 150 times
            // 2 rad/s gives 300.
            effectiveForce = m_Force * m_ForceEngineRef.rigidbody.angularVelocity.magnitude;
            // Scale the particle emission too, if available
            if (m_Emitter)
            {

                // For some strange reason this is necessary
                m_Emitter.maxEmission = m_Emitter.minEmission = Mathf.Min(m_DefaultEmission, effectiveForce);
            }

        }

        // After all of this, calculate our velocity's relation to our force.
        Vector3 velocityNormalized = other.rigidbody.velocity;
        // A body at rest normalises to zero, fails the dot test, and gets no push.
        velocityNormalized.Normalize();
        // Only bodies already moving mostly along local right, at least 0.2 in cosine by default,
        // are pushed further.
        if (Vector3.Dot(velocityNormalized, (transform.right)) >= m_DotTolerance)
        {
            if (other.rigidbody && !other.rigidbody.isKinematic)
                other.rigidbody.AddForce(transform.right * effectiveForce);
        }

    }

}
