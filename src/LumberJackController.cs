/*
 * Drives one enemy through three states: Scanning picks the nearest tree and walks to it,
 * Lumbering hits it about once a second, and Run walks away while fading and then destroys the
 * enemy. Init ties the enemy to a ForestryHandler and raises its EnemyCount, and OnDestroy lowers
 * it, so the handler's count tracks live enemies. Update moves the enemy only in Scanning, and the
 * coroutines wait while the handler is paused. Run is final, because SetState ignores every later
 * request.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class LumberJackController : MonoBehaviour
{
    [SerializeField] int m_Health;
    Animator anim;
    LumberJackState state;
    DamageableTree targetTree;
    ForestryHandler fh;
    Vector3 targetPos;

    BoxCollider collider;

    public void Init(ForestryHandler f)
    {
        fh = f;
        // The matching decrement is in OnDestroy.
        fh.EnemyCount++;
        fh.UpdateEnemy();
        anim = GetComponent<Animator>();
        SetState(LumberJackState.Scanning);
    }
    
    private void Start() 
    {
        collider = GetComponent<BoxCollider>();    
    }

    private void OnEnable() 
    {
        // Instantiate enables the object before Init sets fh, so the first enable returns here and
        // Init starts scanning; this path serves later re-enables.
        if (!fh)
            return;
        
        SetState(LumberJackState.Scanning);
        // Every second, Scan restarts scanning if the target tree is gone, unless the enemy is
        // running away.
        InvokeRepeating("Scan", 1f, 1f);
    }

    private void Scan()
    {
        if (!targetTree && state != LumberJackState.Run)
        {
            SetState(LumberJackState.Scanning);
        }
    }

    private void OnDisable()
    {
        // An enemy disabled during its retreat is removed at once instead of being resumed.
        if (state == LumberJackState.Run)
        {
            Destroy(gameObject);
        }
        else 
        {
            StopAllCoroutines();
        }
        CancelInvoke();
    }

    private void OnDestroy()
    {
        fh.EnemyCount--;
        fh.UpdateEnemy();
    }

    public void TakeDamage()
    {
        // Hits after death are ignored, so Dead runs only once.
        if (m_Health <= 0)
            return;

        m_Health--;

        if (m_Health <= 0)
            Dead();
    }

    void Dead()
    {
        SoundHandler.PlaySFX(1);
        SetState(LumberJackState.Run);
    }

    public void SetState(LumberJackState ljs)
    {
        // Once Run is set no state can replace it, so a fleeing enemy keeps fleeing.
        if (state == LumberJackState.Run) return;

        // Only one state coroutine runs at a time.
        StopAllCoroutines();
        state = ljs;

        switch (state)
        {
            case LumberJackState.Scanning:
                StartCoroutine(SetScan());
                break;
            case LumberJackState.Lumbering:
                StartCoroutine(Lumbering());
                break;
            case LumberJackState.Run:
                StartCoroutine(Run());
                break;
        }
    }

    private IEnumerator SetScan()
    {
        yield return new WaitForEndOfFrame();

		// Picks the closest DamageableTree by straight-line distance, or null if none exist.
		targetTree = FindObjectsOfType<DamageableTree>().OrderBy(x => Vector3.Distance(x.transform.position, transform.position)).FirstOrDefault();

		// With no tree, or with the nearest one belonging to another handler, the enemy gives up
		// and runs.
		if (!targetTree || targetTree.Handler != fh)
		{
			anim.SetTrigger("Idle");
			SetState(LumberJackState.Run);
			yield break;
		}

		targetPos = targetTree.transform.position;
		// Aims 0.2 above the tree's pivot; Update stops within 0.8 of this point.
		targetPos.y += 0.2f;

		transform.LookAt(targetTree.transform);
		// Keeps only the yaw so the enemy stays upright.
		transform.rotation = Quaternion.Euler(0f, transform.rotation.eulerAngles.y, 0f);

		anim.SetTrigger("Walk");
    }

    private void Update() 
    {
        if (fh.Paused || state != LumberJackState.Scanning)
            return;

        // Walks at 1 unit per second; coming within 0.8, or losing the tree, switches to
        // Lumbering, which rescans if the tree is gone.
        if (Vector3.Distance(transform.position, targetPos) > .8f && targetTree)
        {
            transform.position = Vector3.MoveTowards(transform.position, targetPos, Time.deltaTime);
        }
        else 
        {
            SetState(LumberJackState.Lumbering);
        }
    }

    private IEnumerator Lumbering()
    {
        if (!targetTree)
        {
            SetState(LumberJackState.Scanning);
            yield break;
        }

        anim.SetTrigger("Attack");

        while(state == LumberJackState.Lumbering)
        {
            // One cycle is 0.4 + 0.1 + 0.5 = 1 s per hit, plus any paused time.
            yield return new WaitForSeconds(.4f);

            if (!targetTree)
            {
                SetState(LumberJackState.Scanning);
                yield break;
            }

            // A deactivated tree counts as felled, so the enemy looks for another.
            if (targetTree.gameObject.activeInHierarchy)
            {
                targetTree.TakeDamage();
                yield return new WaitForSeconds(.1f);
            }
            else
            {
                SetState(LumberJackState.Scanning);
                yield break;
            }

            yield return new WaitForSeconds(.5f);

            if (fh.Paused)
            {
                yield return new WaitUntil(() => !fh.Paused);
            }
        }
    }

    private IEnumerator Run()
    {
        yield return new WaitForEndOfFrame();
        // The retreat does not start during a pause.
        yield return new WaitUntil(() => !fh.Paused);

            // The collider is removed and destruction is scheduled 5 s after the pause ends.
            Destroy(collider);
            Destroy(gameObject, 5f);

            anim.SetTrigger("Walk");
            transform.rotation = fh.diorama.rotation;

            // time drops from 5 to 1, about 4 s, while alpha falls from 1 to 0.2 (time/5) and the
            // enemy walks forward 1 unit per second along the diorama's facing.
            float time = 5f;
            Color c = Color.white;

            var rend = GetComponentsInChildren<Renderer>();

            while (time > 1f)
            {
                time -= Time.deltaTime;
                c.a = time/5f;
                foreach (Renderer item in rend)
                {
                    // Renderer.material gives each renderer its own material instance, so the fade
                    // affects only this enemy.
                    item.material.SetColor("Tint", c);
                }

                transform.Translate(Vector3.forward * Time.deltaTime);

                yield return null;
            }
        }
    }

public enum LumberJackState
{
    Scanning,
    Lumbering,
    Run
}
