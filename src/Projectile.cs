using UnityEngine;
using System.Linq;

/// <summary>
/// Flies toward a target, optionally homes, and explodes on its first collision or after a delay.
/// </summary>
public class Projectile : MonoBehaviour {

    private GameObject m_Target;
    private bool m_Exploded;
    public float m_DesiredVelocity	= 5.0f;
    public bool  m_RotationFollowsVelocity 			= true;
    public bool  m_Homing;
    public float m_HomingRate						= 1.0f; // How strong should it be for homing procjectiles?
    public float m_SplashDamageRadius;    // Goes off widely when it hits?
    public float m_ExplosionTime;           // Delay before exploding on its own
	public float m_Damage							= 5.0f;	   // How much damage should we be doing?

    public Transform[]  m_InitSpawnList;            // Things this guy likes to spawn a lot ( SINGLE RESOURCE VERSION)
    public Transform[]  m_ImpactSpawnList;           // Things to do when the thing dies (explosin, etc) (SINGLE-RESOURCE VERSION

    // Use this for initialization
    void Start ()
    {

        // Zero or negative time means no timed explosion, only collision.
        if (m_ExplosionTime > 0)
            Invoke("TimedExplode", m_ExplosionTime);

    }

    void OnDisable()
    {
        // Nicely remove the children
        foreach (Transform Child in transform.Cast<Transform>().ToArray())
        {

            // Children are detached first so trails survive the projectile's destruction.
            Child.parent = null;    // Free me!!!!

            // Should turn off trails so they don't fade incessantly
            if (Child.particleEmitter)
            {

                // Zero emission stops new particles while existing ones finish fading.
                Child.particleEmitter.minEmission = 0f;
                Child.particleEmitter.maxEmission = 0f;

                foreach (Transform GrandChild in Child)
                {
                    if (GrandChild.particleEmitter)
                    {
                        GrandChild.particleEmitter.minEmission = 0f;
                        GrandChild.particleEmitter.maxEmission = 0f;
                    }

                }

            }



            // Two seconds gives detached effects time to fade before removal.
            Destroy(Child.gameObject, 2.0f);    // Clean up the detached child after a delay

        }

    }

    // We need this because BOOM LATER.
    public void Fire(GameObject target)
    {
        m_Target = target;
        // Without a rigidbody no velocity is set and the projectile stays put.
        if (rigidbody)
        {
            Vector3 displacement = m_Target.transform.position - transform.position;
            // Only direction is kept; speed is always m_DesiredVelocity, e.g. 5 units per second.
            displacement.Normalize();
            rigidbody.velocity = displacement * m_DesiredVelocity;

        }

        if (m_InitSpawnList.Length>0)
        {
            foreach(Transform SpawnThis in m_InitSpawnList)
            {
                Transform spawned = (Transform)Instantiate(SpawnThis, transform.position, transform.rotation);
                // Parented so the spawned effects follow the projectile until OnDisable frees
                // them.
                spawned.parent = transform;
            }
        }


    }

    void TimedExplode()
    {
        // A timed blast has no surface, so effects face world forward.
        Explode(Vector3.forward);

    }

    void Explode(Vector3 impactNormal)
    {
        // Destroy waits for the frame's end; a second contact before then must not blow again.
        if (m_Exploded) return;
        m_Exploded = true;
        Vector3 explodePoint = transform.position;


        if (m_ImpactSpawnList.Length>0)
        {
            foreach(Transform Blows_Up_Like_This in m_ImpactSpawnList)
            {
                Quaternion normalRotation = Quaternion.LookRotation(impactNormal);
                Instantiate(Blows_Up_Like_This, explodePoint, normalRotation);

            }

        }

        if (m_SplashDamageRadius > 0)
        {
            Collider[] hitColliders = Physics.OverlapSphere(transform.position, m_SplashDamageRadius);
            foreach (Collider hit in hitColliders)
            {
                hit.SendMessage("OnTakeDamageExplosion", m_Damage, SendMessageOptions.DontRequireReceiver);
            }

        }

        Destroy(gameObject);
    }

    void OnCollisionEnter(Collision collisionInfo)
    {

        // Only the first contact point's normal orients the effects.
        Explode(collisionInfo.contacts[0].normal);
    }

    void FixedUpdate() {

        if (m_Homing && m_Target)
        {

            Vector3 displacement = m_Target.transform.position - transform.position;
            displacement.Normalize();
            // Lerp factor is m_HomingRate times the step; at rate 1 and a 0.02 step, velocity
            // moves 2% toward the target each tick.
            rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, displacement * m_DesiredVelocity, m_HomingRate*Time.deltaTime);
        }


        if (m_RotationFollowsVelocity && rigidbody)
        {
            // Below speed 1 the facing is left alone, avoiding jitter from tiny or zero velocity.
            if (rigidbody.velocity.magnitude > 1.0f)
                transform.forward = rigidbody.velocity;
        }

    }


}
