/*
 * Spawns particle-effect prefabs on request and is reached through the static Instance. Each
 * public method picks one prefab and passes it to one of two helpers. GlassBreak uses instantiate,
 * which schedules the copy's removal after its start lifetime. Every other effect uses
 * instantiateWithAutoDestroy, which only spawns the copy and returns it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpecialEffects : MonoBehaviour
{
    public static SpecialEffects Instance;

    public ParticleSystem glassBreakEffect;
    public ParticleSystem toyDestroyedEffect;    
    public ParticleSystem clawDestroyedEffect;
    public ParticleSystem portalTeleportEffect;

    public ParticleSystem basketEffect1;
    public ParticleSystem basketEffect2;
    public ParticleSystem basketEffect3;
    public ParticleSystem basketEffect4;

    public ParticleSystem cannonEffect;

    public ParticleSystem PUBombEffect;
    public ParticleSystem resultEffect;
    public ParticleSystem waterEffect;
    public ParticleSystem starsResultEffect;
    public ParticleSystem explosionEffect;
    
    void Awake()
    {
        Instance = this;
    }

    public void GlassBreak(Vector3 position)
    {        
        instantiate(glassBreakEffect, position);
    }

    public void ToyDestroyed(Vector3 position)
    {        
        instantiateWithAutoDestroy(toyDestroyedEffect, position);
    }

    public void ClawDestroyed(Vector3 position)
    {        
        instantiateWithAutoDestroy(clawDestroyedEffect, position);
    }

    public void PortalTeleport(Vector3 position)
    {        
        instantiateWithAutoDestroy(portalTeleportEffect, position);
    }

    public void Basket1(Vector3 position)
    {        
        instantiateWithAutoDestroy(basketEffect1, position);
    }

    public void Basket2(Vector3 position)
    {        
        instantiateWithAutoDestroy(basketEffect2, position);
    }

    public void Basket3(Vector3 position)
    {        
        instantiateWithAutoDestroy(basketEffect3, position);
    }

    public void Basket4(Vector3 position)
    {        
        instantiateWithAutoDestroy(basketEffect4, position);
    }

    /// <summary>
    /// Uses the given object's local position and local rotation. These match its world placement
    /// only when it has no parent, or its parent sits at the origin unrotated and unscaled. The
    /// rotation is set on the copy after it spawns.
    /// </summary>
    public void Cannon(GameObject EffectPos)
    {        
        instantiateWithAutoDestroy(cannonEffect, EffectPos.transform.localPosition).transform.rotation = EffectPos.transform.localRotation;
    }

    public void PUBomb(Vector3 position) {
        instantiateWithAutoDestroy(PUBombEffect, position);
    }

    public void Result(Vector3 position) {
        instantiateWithAutoDestroy(resultEffect, position);
    }

    public void Water(Vector3 position) {
        instantiateWithAutoDestroy(waterEffect, position);
    }

    public void StarsResult(Vector3 position) {
        instantiateWithAutoDestroy(starsResultEffect, position);
    }

    public void Explosion(Vector3 position) {
        instantiateWithAutoDestroy(explosionEffect, position);
    }

    /// <summary>
    /// Copies spawn with identity rotation. The removal delay reads startLifetime.constant, so a
    /// prefab with a 2 second lifetime disappears 2 seconds after spawning.
    /// </summary>
    ParticleSystem instantiate(ParticleSystem prefab, Vector3 position)
    {
        ParticleSystem newParticleSystem = Instantiate(prefab, position, Quaternion.identity);        
        Destroy(newParticleSystem.gameObject, newParticleSystem.main.startLifetime.constant);
        return newParticleSystem;
    }

    /// <summary>
    /// Spawns the same way as instantiate but schedules no Destroy, so the copy stays in the scene
    /// unless something else removes it.
    /// </summary>
    ParticleSystem instantiateWithAutoDestroy(ParticleSystem prefab, Vector3 position)
    {
        ParticleSystem newParticleSystem = Instantiate(prefab, position, Quaternion.identity);        
        
        return newParticleSystem;
    }

    
}
