/*
 * Builds and tunes Unity legacy particle effects for a vessel: funnel smoke, bow wake,
 * boundary-layer wash and paddle splash. Each get method fills a creation-info object, picks a
 * prefab from the static fields and passes it to a shared builder, which instantiates the prefab
 * and copies the values onto its ParticleEmitter and ParticleAnimator. The matching update method
 * is then called with the returned GameObject. It works out emission, size, energy and velocity
 * from speed or wind into an update-info object and applies them. The prefab fields must be set
 * before any get call, and the prefabs used must carry both particle components.
 */
using System;
using UnityEngine;
#pragma warning disable 0219
/// <summary>
/// Creation settings for the fountain-style effects, copied once onto a new emitter and animator by
/// the builders.
/// </summary>
class ParticleCreationWakeInfo
{
    public GameObject prefabParticle;
    public Vector3 localPosition;
    public Vector3 force;
    public Vector3 rndForce;
    public int minEmission;
    public int maxEmission;
    public float minEnergy;
    public float maxEnergy;
    public float minSize;
    public float maxSize;
    public Vector3 localVelocity;
    public Vector3 rndVelocity;
    public float colourstarttransparency;
}
/// <summary>
/// Per-update settings for the wake effects; emit starts true and callers clear it when speed is
/// zero.
/// </summary>
class ParticleUpdateWakeInfo
{
    public bool emit = true;
    public Vector3 localVelocity;
    public Vector3 rndVelocity;
    public float minSize;
    public float maxSize;
    public float minEnergy;
    public float maxEnergy;
}
/// <summary>
/// Creation settings for funnel smoke; colour seeds the five-key colour animation.
/// </summary>
class ParticleCreationSmokeInfo
{
    public GameObject prefabParticle;
    public Color colour;
    public Vector3 localPosition;
    public Vector3 rndVelocity;
    public int minEmission;
    public int maxEmission;
}
/// <summary>
/// Per-update smoke setting; only the world velocity is applied.
/// </summary>
class ParticleUpdateSmokeInfo
{
    public Vector3 worldVelocity;
    public ParticleUpdateSmokeInfo()
    {
        worldVelocity = new Vector3(0,0,0);
    }

}
public class UtilitiesParticles : MonoBehaviour
{
    /// <summary>
    /// Static prefab slots read by the get methods, shared by all callers, so they must be assigned
    /// before any effect is built.
    /// </summary>
    public static GameObject m_prefabDetailedSmoke_DustPoof;
    public static GameObject m_prefabWaterFountainHorizontal1;
    public static GameObject m_prefabWaterFountainHorizontal2;
    public static GameObject m_prefabWaterFountainHorizontal3;
    public static GameObject m_prefabWaterFountainHorizontal4;
    public static GameObject m_prefabWaterFountainHorizontal5;
    public static GameObject m_prefabWaterFountainHorizontal6;
    public static GameObject m_prefabWaterFountainHorizontal7;
    public static GameObject m_prefabWaterFountainHorizontal8;
    public static GameObject m_prefabWaterFountainHorizontal9;
    public static GameObject m_prefabWaterFountainHorizontal10;
    public static GameObject m_prefabWaterFountainHorizontal15;
    public static GameObject m_prefabWaterFountainHorizontal16;
    public static GameObject m_prefabWaterFountainHorizontal20;
    public static GameObject m_prefabWaterFountainHorizontal25;
    public static GameObject m_prefabWaterFountainHorizontal30;
    public static GameObject m_prefabWaterFountainHorizontal35;
    public static GameObject m_prefabWaterFountainHorizontal40;
    public static GameObject m_prefabWaterFountainVertical0_01;
    public static GameObject m_prefabWaterFountainVertical1;
    public static GameObject m_prefabWaterFountainVertical2;
    public static GameObject m_prefabWaterFountainVertical3;
    public static GameObject m_prefabWaterFountainVertical4;
    public static GameObject m_prefabWaterFountainVertical5;
    public static GameObject m_prefabWaterFountainVertical6;
    public static GameObject m_prefabWaterFountainVertical7;
    public static GameObject m_prefabWaterFountainVertical8;
    public static GameObject m_prefabWaterFountainVertical9;
    public static GameObject m_prefabWaterFountainVertical10;
    public static GameObject m_prefabWaterFountainVertical11;
    public static GameObject m_prefabWaterFountainVertical12;

    /// <summary>
    /// One shared instance is reused by every updateFunnelSmokeParticles call, with its velocity
    /// overwritten each time rather than a new object being allocated.
    /// </summary>
    static ParticleUpdateSmokeInfo m_particleupdatesmokeinfo = new ParticleUpdateSmokeInfo();

    // *****************************************************************
 	// ***************       FUNNEL SMOKE START     ********************
    // *****************************************************************
    public static GameObject getFunnelSmokeParticles(double tx, double ty, double tz, double funneldiameter, string smokecolour)
    {
        // SmokeCreationInfo: prefabName, colour, localPosition, rndVelocity, minEmission, maxEmission
        ParticleCreationSmokeInfo pci = new ParticleCreationSmokeInfo();
        // A random velocity spread of 1 on each axis scatters the smoke puffs.
        pci.rndVelocity = new Vector3(1.0f,1.0f,1.0f);
             
        pci.prefabParticle = m_prefabDetailedSmoke_DustPoof; 
        
        // Colour names match exactly and case-sensitively; any unlisted name falls through to
        // black.
        if(smokecolour.Equals("white"))
        {
            pci.colour = new Color(1.0f,1.0f,1.0f,1.0f);
        }
        else if(smokecolour.Equals("dark brown"))
        {
            pci.colour = new Color(0.25f,0.125f,0.0f,1.0f);
        }
        else if(smokecolour.Equals("light grey"))
        {
            pci.colour = new Color(0.7f,0.7f,0.7f,1.0f); 
        }    
        else if(smokecolour.Equals("grey"))
        {
            pci.colour = new Color(0.4f,0.4f,0.4f,1.0f);
        }
        else if(smokecolour.Equals("dark grey"))
        {
            pci.colour = new Color(0.2f,0.2f,0.2f,1.0f); 
        }
        else
        {
            pci.colour = new Color(0.0f,0.0f,0.0f,1.0f); 
        }
                    
        // The funnel coordinates are narrowed from double to float.
        pci.localPosition = new Vector3((float)tx, (float)ty, (float)tz);
        
        // Emission ranges from 40 to 400 particles per second.
        pci.minEmission = 40;
        pci.maxEmission = 400;
        
        GameObject go = getParticleSystemDetailedSmoke(pci);
        
        return go;
    }
    static GameObject getParticleSystemDetailedSmoke(ParticleCreationSmokeInfo pci)
    {
        // Instantiate returns an Object, so the result is cast. The new object has no parent here,
        // so the local position acts as a world position until it is reparented.
        GameObject go = Instantiate(pci.prefabParticle) as GameObject;
        go.transform.localPosition = pci.localPosition;
        
        ParticleEmitter pe = go.GetComponent<ParticleEmitter>();
        pe.minEmission = pci.minEmission;
        pe.maxEmission = pci.maxEmission;
        pe.rndVelocity = new Vector3(pci.rndVelocity.x,pci.rndVelocity.y ,pci.rndVelocity.z);
     
        ParticleAnimator pa = go.GetComponent<ParticleAnimator>();
                       
        // The prefab's colour array is edited and then assigned back at the end. The loop writes
        // five entries, so the prefab needs at least five colour keys.
        Color[] a = pa.colorAnimation;
                
        // A ratio of 1.0 leaves RGB unchanged, so every key keeps the smoke colour while alpha
        // rises from 0.1 to 0.19 and then drops to 0, fading particles out.
        float[] ratio = new float[]{1.0f,1.0f,1.0f,1.0f,1.0f};
        float[] alpha = new float[]{0.1f,0.12f,0.16f,0.19f,0.0f};
        
        Color pal = pci.colour;

        ScenarioControlScript.DebugPrintLn("Particle animation colours:");
        for(int i=0; i<5; i++)
        {
            
            // Each key is built from the previous one, so ratios compound across keys; e.g. grey
            // 0.4 with ratio 1 stays 0.4 on all five.
            a[i] = getAdjustedColour(pal,ratio[i],alpha[i]);
            pal = a[i];
        }
        
        pa.colorAnimation = a;
        
        return go;
    }
    /// <summary>
    /// Scales RGB by ratio, clamping each channel at 1 but not at 0, and replaces alpha outright;
    /// e.g. (0.7,0.7,0.7) with ratio 2 gives (1,1,1).
    /// </summary>
    static Color getAdjustedColour(Color c,float ratio, float a)
    {
        float red = c.r*ratio;
        if(red>1.0f)
        {
            red = 1.0f;
        }
        float green = c.g*ratio;
        if(green>1.0f)
        {
            green = 1.0f;
        }
        float blue = c.b*ratio;
        if(blue>1.0f)
        {
            blue = 1.0f;
        }
                      
        Color newcolour = new Color(red,green,blue,a);
        
        return newcolour;
    }
    public static void updateFunnelSmokeParticles(GameObject go, float u, float winddirection)
    {
        // Smoke drifts downwind, so the wind direction is turned 180 degrees; e.g. wind 270 gives
        // 450, wrapped to 90. Only one wrap is applied, so the input is expected to lie in 0 to
        // 360.
        float smokedirection = winddirection+180.0f;
        if(smokedirection >=360.0f)
        {
            smokedirection -= 360.0f;
        }

        // Converts degrees to radians.
        float winddirectionrads = (0.017453292f*smokedirection);
        
        // Sin feeds x and cos feeds z, so 0 degrees points along +z and 90 along +x; e.g. u=10 at
        // 90 gives (10,0,0). No vertical component is set.
        float cz = u*Mathf.Cos(winddirectionrads);
        float cx = u*Mathf.Sin(winddirectionrads);
        
        m_particleupdatesmokeinfo.worldVelocity = new Vector3(cx,0.0f,cz);        

        updateParticlesDetailedSmoke(go, m_particleupdatesmokeinfo); 
    }
    static void updateParticlesDetailedSmoke(GameObject go, ParticleUpdateSmokeInfo info)
    {
        ParticleEmitter pe = go.GetComponent<ParticleEmitter>();
        // Newly emitted particles start with this world-space velocity.
        pe.worldVelocity = info.worldVelocity;    
    }
    // *****************************************************************
 	// ***************       FUNNEL SMOKE END     **********************
    // *****************************************************************




    // *****************************************************************
 	// ***************       BOW WAKE START     **********************
    // *****************************************************************
    public static GameObject getBowFrontParticles(double frontoffset, double zv)
    {
        // The bow fountain emits 1000 particles per second, each of size 1 and living 1 second.
        // They are thrown along -x and upward with sideways speed zv, and pulled down by a force
        // of -10. The effect sits frontoffset along local x.
        ParticleCreationWakeInfo pci = new ParticleCreationWakeInfo
                {prefabParticle = m_prefabWaterFountainVertical1, localPosition = new Vector3((float)frontoffset,0f,0f),
                minSize = 1f, maxSize = 1f, minEnergy = 1f, maxEnergy = 1f, minEmission = 1000, maxEmission = 1000,
                localVelocity = new Vector3(-1f,1f,(float) zv), rndVelocity = new Vector3(0f,0.0f,0f), 
                colourstarttransparency = 10.0f,
                force = new Vector3(0.0f,-10.0f,0.0f),rndForce = new Vector3(0.0f,0.0f,0.0f)};
             
        GameObject go = getParticleSystemWaterFountainVertical(pci);
        
        return go;
    }
    /// <summary>
    /// Shared by the bow and paddle builders. It copies sizes, energies, emission and velocities
    /// onto the emitter, then the first colour key's alpha and the forces onto the animator.
    /// </summary>
    static GameObject getParticleSystemWaterFountainVertical(ParticleCreationWakeInfo pcwi)
    {
        GameObject go = Instantiate(pcwi.prefabParticle) as GameObject;
        go.transform.localPosition = pcwi.localPosition;
        
        ParticleEmitter pe = go.GetComponent<ParticleEmitter>();
        pe.minSize = pcwi.minSize;
        pe.maxSize = pcwi.maxSize;
        pe.minEnergy = pcwi.minEnergy;
        pe.maxEnergy = pcwi.maxEnergy;
        pe.minEmission = pcwi.minEmission;
        pe.maxEmission = pcwi.maxEmission;
        pe.localVelocity = new Vector3(pcwi.localVelocity.x,pcwi.localVelocity.y,pcwi.localVelocity.z);        
        pe.rndVelocity = new Vector3(pcwi.rndVelocity.x,pcwi.rndVelocity.y,pcwi.rndVelocity.z);    
        
        ParticleAnimator pa = go.GetComponent<ParticleAnimator>();
        
        Color[] a = pa.colorAnimation;
        // Only the first colour key changes: its RGB is kept and its alpha is replaced by
        // colourstarttransparency.
        Color c = a[0];
                       
        c = new Color(c.r,c.g,c.b,pcwi.colourstarttransparency);
        a[0] = c;
        
        pa.colorAnimation = a;
        pa.force = new Vector3(pcwi.force.x,pcwi.force.y,pcwi.force.z);
        pa.rndForce = new Vector3(pcwi.rndForce.x,pcwi.rndForce.y,pcwi.rndForce.z);

         
        return go;
    }
    public static void updateBowFrontParticles(GameObject go, float speed)
    {
        ParticleUpdateWakeInfo pui = new ParticleUpdateWakeInfo();
        pui.emit = true;
        
        // Negative speed is clamped to 0. Zero speed stops emission, while sizes and energies are
        // still written.
        if(speed<0)
        {
            speed = 0;
        }
                
        if(speed==0)
        {
            pui.emit = false;
        }
                    
        // Size grows by one unit per 5 of speed and caps at 2; e.g. speed 7.5 gives 1.5, and speed
        // 15 gives 2.
        float size = speed/5;
        if(size>2)
        {
            size = 2;
        }               

        pui.minSize = size;
        pui.maxSize = size;
        
        // Speed is converted to knots, then 0 to 30 knots is mapped linearly onto a particle
        // lifetime of 0.5 to 1.0, clamped at both ends.
        float speedknots = (float)(speed/Utilities.METRES_PER_SECOND_PER_KNOT);
        float energy = interpolate(speedknots,0.0f,30.0f,0.5f,1.0f);
        
        pui.minEnergy = energy;
        pui.maxEnergy = energy;
        
        float vx = speed;
        
        pui.localVelocity = new Vector3(-vx,0.0f,0f);
        // The sideways random spread is a third of speed; e.g. speed 6 gives 2.
        pui.rndVelocity = new Vector3(0f,0f,vx/3.0f);
                
        updateParticlesWaterFountainVertical(go, pui);    
    
    }

    /// <summary>
    /// Maps linearly from old1..old2 onto new1..new2, returning the end values outside that range;
    /// e.g. 15 in 0..30 onto 0.5..1.0 gives fraction 0.5 and result 0.75. When old1 equals old2,
    /// one of the two clamps always returns first, so the division is never reached.
    /// </summary>
    public static float interpolate(float oldvalue, float old1, float old2, float new1, float new2)
    {
        if(oldvalue<=old1)
        {
            return new1;
        }
        if(oldvalue>=old2)
        {
            return new2;
        }
        float fraction = (oldvalue-old1)/(old2-old1);
        float newvalue = new1 + fraction*(new2-new1);
        return newvalue;
    }

    // for bow and paddle splash
    static void updateParticlesWaterFountainVertical(GameObject go, ParticleUpdateWakeInfo info)
    {
        // Applies emit, random velocity, sizes and energies; the emission rate and local velocity
        // keep the values set at creation.
        ParticleEmitter pe = go.GetComponent<ParticleEmitter>();
        pe.emit = info.emit;
        
        pe.rndVelocity = info.rndVelocity;
        
        pe.minSize = info.minSize;
        pe.maxSize = info.maxSize;
        pe.minEnergy = info.minEnergy;
        pe.maxEnergy = info.maxEnergy;
    }


    // *****************************************************************
 	// ***************       BOW WAKE END     **********************
    // *****************************************************************



    // *****************************************************************
    //  ***************       WATER FOUNTAIN START     ********************
    // *****************************************************************            

    // used by getBoundaryLayerParticles
    static GameObject getParticleSystemWaterFountainHorizontal(ParticleCreationWakeInfo pcwi)
    {
        // Copies emission, velocities, energies and sizes onto the emitter and the forces onto the
        // animator, then replaces only the alpha of the first colour key.
        GameObject go = Instantiate(pcwi.prefabParticle) as GameObject;
        go.transform.localPosition = pcwi.localPosition;
        
        ParticleEmitter pe = go.GetComponent<ParticleEmitter>();
        
        pe.minEmission = pcwi.minEmission;
        pe.maxEmission = pcwi.maxEmission;

        pe.localVelocity = new Vector3(pcwi.localVelocity.x, pcwi.localVelocity.y,pcwi.localVelocity.z);        
        pe.rndVelocity = new Vector3(pcwi.rndVelocity.x,pcwi.rndVelocity.y,pcwi.rndVelocity.z);

        pe.minEnergy = pcwi.minEnergy;
        pe.maxEnergy = pcwi.maxEnergy;
        pe.minSize = pcwi.minSize;
        pe.maxSize = pcwi.maxSize;

        ParticleAnimator pa = go.GetComponent<ParticleAnimator>();
        pa.force = new Vector3(pcwi.force.x,pcwi.force.y,pcwi.force.z);
        pa.rndForce = new Vector3(pcwi.rndForce.x,pcwi.rndForce.y,pcwi.rndForce.z);

        Color[] a = pa.colorAnimation;
        Color c = a[0];
            
        c = new Color(c.r,c.g,c.b,pcwi.colourstarttransparency);
        a[0] = c;
        pa.colorAnimation = a;

        ParticleRenderer pr = go.GetComponent<ParticleRenderer>();
        
        return go;
    }
    //  ***************       WATER FOUNTAIN END     ********************
    // *****************************************************************            

    // *****************************************************************
    //  ***************       BOUNDARY LAYER START     ********************
    // *****************************************************************
    public static GameObject getBoundaryLayerParticles(float beam, float turbulencefactor, float startwidth, float zrndvelocity)
    {
         ParticleCreationWakeInfo pcwi = new ParticleCreationWakeInfo();
        
            ScenarioControlScript.DebugPrintLn("Beam: " + beam);
            // Beam picks the prefab in 1-unit steps up to 10, then 5-unit steps up to 40, and
            // anything wider gets the largest; e.g. beam 2.5 selects Horizontal2 and beam 12
            // selects Horizontal10.
            if(beam<=2)
            {
                pcwi.prefabParticle = m_prefabWaterFountainHorizontal1;
            }
            else if(beam<=3) 
            {    
                pcwi.prefabParticle = m_prefabWaterFountainHorizontal2;
            }
            else if(beam<=4) 
            {
                pcwi.prefabParticle = m_prefabWaterFountainHorizontal3;
            }
            else if(beam<=5) 
            {
                pcwi.prefabParticle = m_prefabWaterFountainHorizontal4;
            }
            else if(beam<=6) 
            {
                pcwi.prefabParticle = m_prefabWaterFountainHorizontal5;
            }
            else if(beam<=7) 
            {
                pcwi.prefabParticle = m_prefabWaterFountainHorizontal6;
            }
            else if(beam<=8) 
            {
                pcwi.prefabParticle = m_prefabWaterFountainHorizontal7;
            }
            else if(beam<=9) 
            {
                pcwi.prefabParticle = m_prefabWaterFountainHorizontal8;
            }
            else if(beam<=10) 
            {
                pcwi.prefabParticle = m_prefabWaterFountainHorizontal9;
            }
            else if(beam<=15) 
            {
                pcwi.prefabParticle = m_prefabWaterFountainHorizontal10;
            }           
            else if(beam<=20) 
            {
                pcwi.prefabParticle = m_prefabWaterFountainHorizontal15;
            }
            else if(beam<=25) 
            {    
                pcwi.prefabParticle = m_prefabWaterFountainHorizontal20;
            }
            else if(beam<=30) 
            {   
                pcwi.prefabParticle = m_prefabWaterFountainHorizontal25;
            }
            else if(beam<=35) 
            {    
                pcwi.prefabParticle = m_prefabWaterFountainHorizontal30;
            }
            else if(beam<=40) 
            {
                pcwi.prefabParticle = m_prefabWaterFountainHorizontal35;
            }
            else
            {
                pcwi.prefabParticle = m_prefabWaterFountainHorizontal40;
            }         
        
        // turbulencefactor is truncated before scaling emission, so 2.7 gives 40 to 120 particles
        // per second and any value below 1 gives zero. Size uses the untruncated value, so 2.7
        // gives 4.05.
        pcwi.minEmission = 20*(int)turbulencefactor;
        pcwi.maxEmission = 3*pcwi.minEmission;

        pcwi.minSize = 3.0f*turbulencefactor/2;
        pcwi.maxSize = 3.0f*turbulencefactor/2;

        // These starting lifetimes of 1 to 5 are replaced by speed-based values on each update.
        pcwi.minEnergy = 1.0f;
        pcwi.maxEnergy = 5.0f;

        // The effect sits 1 along x and 0.1 up, with no forces, and particles stream along -x at
        // 30 with a sideways spread of zrndvelocity.
        pcwi.localPosition = new Vector3(1f,0.1f,0f);
        pcwi.force = new Vector3(0f,0f,0f);
        pcwi.rndForce = new Vector3(0f,0f,0f);

        pcwi.localVelocity = new Vector3(-30f,0f,0f);
        pcwi.rndVelocity = new Vector3(0f,0f,zrndvelocity);
        
        GameObject go = getParticleSystemWaterFountainHorizontal(pcwi);
        
        return go;
    }    

    public static void updateBoundaryLayerParticles(GameObject go, float speed, int shiptype)
    {
        ParticleUpdateWakeInfo pui = new ParticleUpdateWakeInfo();
        pui.emit = true;
        
        // Negative speed is clamped to 0; zero speed stops emission.
        if(speed<0)
        {
            speed = 0;
        }
         
        float vx = speed;
        
        pui.localVelocity = new Vector3(-vx,0.0f,0f);
        pui.rndVelocity = new Vector3(0f,0f,vx/3.0f);
        
        if(speed==0)
        {
            pui.emit = false;
        }

        float f = 0.0f;
        // Ship type 0 scales size by 0.4 and types 1 and 2 by 1.0. Any other value leaves the
        // factor at 0, so the size is 0.
        switch(shiptype)
        {
            case 0: // container
                f = 0.40f;
                break;
            case 1: // bulker
            case 2: // tanker
                f = 1.0f;
                break;
        }
                    
        float sizeratio = f;
        // Size is half the speed times that factor, capped at 5; e.g. speed 10 gives 2 for type 0
        // and 5 for type 1.
        float sizec = speed/2*sizeratio;
        if(sizec>5)
        {
            sizec = 5;
        }               
        pui.minSize = sizec;
        pui.maxSize = sizec;
        
        // Lifetime follows speed, capped at 5, and ranges from half that value to the full value;
        // e.g. speed 3 gives 1.5 to 3.
        float senergy = speed;
        if(senergy>5)
        {
            senergy = 5;
        }        
        pui.minEnergy = senergy/2;
        pui.maxEnergy = senergy;
        
        updateParticlesWaterFountainHorizontal(go, pui);    
    
    }

    // for boundary layer
    static void updateParticlesWaterFountainHorizontal(GameObject go, ParticleUpdateWakeInfo info)
    {
        // Applies local velocity as well as random velocity, so the wash streams along -x at the
        // current speed.
        ParticleEmitter pe = go.GetComponent<ParticleEmitter>();
        pe.emit = info.emit;
        
        pe.localVelocity = info.localVelocity;        
        pe.rndVelocity = info.rndVelocity;
        
        pe.minSize = info.minSize;
        pe.maxSize = info.maxSize;
        pe.minEnergy = info.minEnergy;
        pe.maxEnergy = info.maxEnergy;
    }
    // *****************************************************************
    //  ***************       BOUNDARY LAYER END     ********************
    // *****************************************************************





    // *****************************************************************
    //  ***************       PADDLE SPLASH START     ********************
    // *****************************************************************
    public static GameObject getPaddleSplashParticles(float vy, float positionx, float positiony, float wheelwidth)
    {
        ParticleCreationWakeInfo pcwi = new ParticleCreationWakeInfo(); 
        
        if(wheelwidth<=1)
        {   
            pcwi.prefabParticle = m_prefabWaterFountainVertical1;
        }
        else if(wheelwidth<=2)
        {
           pcwi.prefabParticle = m_prefabWaterFountainVertical2; 
        }
        else if(wheelwidth<=3)
        {
            pcwi.prefabParticle = m_prefabWaterFountainVertical3;
        }
        else if(wheelwidth<=4)
        {
            pcwi.prefabParticle = m_prefabWaterFountainVertical4;
        }
        else if(wheelwidth<=5)
        {
            pcwi.prefabParticle = m_prefabWaterFountainVertical5;
        }
        else if(wheelwidth<=6)
        {
            pcwi.prefabParticle = m_prefabWaterFountainVertical6;
        }    
        else if(wheelwidth<=7)
        {
            pcwi.prefabParticle = m_prefabWaterFountainVertical7;
        }
        else if(wheelwidth<=8)
        {
            pcwi.prefabParticle = m_prefabWaterFountainVertical8;
        }
        else if(wheelwidth<=9)
        {
            pcwi.prefabParticle = m_prefabWaterFountainVertical9;
        }
        else if(wheelwidth<=10)
        {
            pcwi.prefabParticle = m_prefabWaterFountainVertical10;
        }
        else if(wheelwidth<=11)
        {
            pcwi.prefabParticle = m_prefabWaterFountainVertical11;
        }
        else 
        {
            pcwi.prefabParticle = m_prefabWaterFountainVertical12;
        }

        pcwi.prefabParticle = m_prefabWaterFountainVertical1; // performs very well in Unity
        // Particles start with x velocity 1 and upward speed vy, sized 0.3 to 2, living 0.7 to
        // 1.2, at 1000 per second.
        pcwi.localVelocity = new Vector3(1f,vy,0f);
        
        pcwi.minSize = 0.3f;
        pcwi.maxSize = 2.0f;

        pcwi.minEmission = 1000;
        pcwi.maxEmission = 1000;
     
        pcwi.minEnergy = 0.7f;
        pcwi.maxEnergy = 1.2f;

        // positionx is negated, so it is measured along -x. A downward force of 9.8 pulls the
        // splash back, and the random force stays at its zero default.
        pcwi.localPosition = new Vector3(-positionx,positiony,0f);
        pcwi.force = new Vector3(0f,-9.8f,0f);
        

        GameObject go = getParticleSystemWaterFountainVertical(pcwi);
        
        return go;
    }

    public static void updatePaddleSplashParticles(GameObject go, float speed)
    {
        ParticleUpdateWakeInfo pui = new ParticleUpdateWakeInfo();
        pui.emit = true;
                
        // Negative speed is not clamped here; only zero stops emission.
        if(speed==0)
        {
            pui.emit = false;
        }
             
        // Size uses the absolute speed, so speed -5 or 5 both give size 1, capped at 2.
        float s = System.Math.Abs(speed/5);
        if(s>2)
        {
            s = 2;
        }               
        pui.minSize = s;
        pui.maxSize = s;
        
        // Lifetime is fixed at 1 regardless of speed.
        pui.minEnergy = 1;
        pui.maxEnergy = 1;
        
        float vx = speed;
        
        pui.localVelocity = new Vector3(-vx,0.0f,0f);
        pui.rndVelocity = new Vector3(0f,0f,vx/3.0f);
           
        updateParticlesWaterFountainVertical(go, pui);    
    
    }
    // *****************************************************************
    //  ***************       PADDLE SPLASH END     ********************
    // ***************************************************************** 
    static void updateParticles(GameObject go, ParticleUpdateWakeInfo info)
    {
        // Applies every update field, local velocity included, onto the emitter, in the same steps
        // as the horizontal updater.
        ParticleEmitter pe = go.GetComponent<ParticleEmitter>();
        pe.emit = info.emit;
        
        pe.localVelocity = info.localVelocity;        
        pe.rndVelocity = info.rndVelocity;
        
        pe.minSize = info.minSize;
        pe.maxSize = info.maxSize;
        pe.minEnergy = info.minEnergy;
        pe.maxEnergy = info.maxEnergy;
    }
}
