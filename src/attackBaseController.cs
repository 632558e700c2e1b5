/*
 * Base for disaster attack objects: holds a damage amount and an on/off harm flag through get/set
 * pairs, and rescales the playback speed of the particle systems, Animation states and Animators
 * on the object and its active children by the current buff value.
 */
using UnityEngine;

public class attackBaseController : MonoBehaviour
{
    private float harmNum;            //伤害值
    private bool isHarm;

    public void setHarmNum(float num)
    {
        harmNum = num;
    }
    public float getHarmNum()
    {
        return harmNum;
    }

    public void setHarmStatus(bool harmStatus)
    {
        isHarm = harmStatus;
    }

    public bool getHarmStatus()
    {
        return isHarm;
    }


    public void playSpeedUp()
    {
        ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();
        if (particleSystems != null && particleSystems.Length > 0)
        {
            foreach (ParticleSystem particle in particleSystems)
            {
                ParticleSystem.MainModule main = particle.main;
                // Speed is divided by 1 + modulus, so a modulus of 0.5 turns 1.0 into about 0.667.
                // Each call divides again, so two calls with 0.5 leave 1/2.25, about 0.444.
                main.simulationSpeed /= 1f + BuffManager.Instance.CurrentAccelerateModulus();
            }
        }


        Animation[] Animations = GetComponentsInChildren<Animation>();
        if (Animations != null && Animations.Length > 0)
        {
            foreach (Animation anim in Animations)
            {
                foreach (AnimationState state in anim)
                {
                    state.speed /= 1f + BuffManager.Instance.CurrentAccelerateModulus();
                }
            }
        }

        Animator[] animator = GetComponentsInChildren<Animator>();
        if (animator != null && animator.Length > 0)
        {
            for (int i = 0; i < animator.Length; i++)
            {
                animator[i].speed /= 1f + BuffManager.Instance.CurrentAccelerateModulus();
            }
        }


    }


}
