/*
 * Trigger component for a road pickup: when a collider carrying a Car_SC enters and that car's
 * GetBonus accepts this Type, it spawns CollisionFX at this position. A banana hit by a non-AI car
 * also hides its visible object and latches alreadyActivated so later hits are ignored. After ten
 * seconds Reset plays RespawnFX and Init shows it again. Other types never latch, so they fire on
 * every entry.
 */
using UnityEngine;

public class RoadBonus : MonoBehaviour
{
    public ROAD_BONUS Type;

    public GameObject VisibleObject;

    [Drakkar.Spawnable]
    public GameObject CollisionFX;
    [Drakkar.Spawnable]
    public GameObject RespawnFX;

    private bool alreadyActivated;
    
    private Car_SC car;
    
    private Transform _transform;

    void Awake()
    {
        _transform = transform;
    }

    void OnEnable()
    {
        // Stops coroutines on this object before Init, so a re-enabled bonus starts visible and
        // unlatched.
        StopAllCoroutines();
        Init();
    }

    void OnTriggerEnter(Collider coll)
    {
        if (!alreadyActivated)
        {
            car = coll.GetComponent(typeof (Car_SC)) as Car_SC;
            if (car == null)
                return;

            if (car.GetBonus(Type))
            {
                if (CollisionFX)
                {
                    Drakkar.D_MainSpawner.spawn(CollisionFX);
                    Drakkar.D_MainSpawner.instance.tr.position = _transform.position;
                }
                if (Type == ROAD_BONUS.BANANA)
                {
                    // AI cars still get the bonus and the effect, but the banana stays visible and
                    // armed.
                    if (car.AI)
                        return;
                    VisibleObject.SetActive(false);
                    alreadyActivated = true;
                    Drakkar.Tweener.DelayCall(this, Reset, 10f);
                }
            }
        }
    }

    void Reset(float t)
    {
        if (RespawnFX)
        {
            Drakkar.D_MainSpawner.spawn(RespawnFX);
            Drakkar.D_MainSpawner.instance.tr.position = _transform.position;
        }
        Init();
    }

    void Init()
    {
        alreadyActivated = false;
        VisibleObject.SetActive(true);
    }

}
