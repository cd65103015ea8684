/*
 * Runs one round of a tree-defence game placed on an AR image target: losing the target pauses
 * play and switches to BGM 0, and finding it switches to BGM 1. StartGame resets the wave and
 * ammo, then a 3-step countdown starts the SpawnEnemy waves and a FinishCheck that repeats every 2
 * s after 10 s and ends the round through FinishGame. TreeCount and EnemyCount are public
 * counters, and lumberjacks raise and lower EnemyCount as they appear and vanish. Shooting takes
 * two calls: PrepareShoot starts charging and Shoot fires with the charged power, while Reload
 * refills the 10-round magazine.
 */
using System.Collections;
using Tallavo;
using EasyAR;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ForestryHandler : MonoBehaviour
{
    [SerializeField] private GameObject startingPanel;
    [SerializeField] private GameObject playPanel;
    [SerializeField] private GameObject goodEndPanel;
    [SerializeField] private GameObject badEndPanel;
    [SerializeField] private GameObject pausePanel;
    [SerializeField] private GameObject[] trees;
    [SerializeField] private TextMeshProUGUI scoreText;

    [SerializeField] private GameObject countdownPanel;
    [SerializeField] private TextMeshProUGUI countdownText;
    [SerializeField] private Animator countdownAnim;

    [SerializeField] private TallavoImageTargetBehaviour targetBehaviour;

    /// <summary>
    /// Index of the next wave to spawn; it equals waves.Length once all waves have spawned, which
    /// FinishCheck needs before it can declare a win.
    /// </summary>
    private int currentWave;

    public int EnemyCount;
    public int TreeCount;

    private bool isPlaying;
    /// <summary>
    /// Pause flag read by the countdown, the spawner and each lumberjack; it is set on target loss
    /// or through SetPause.
    /// </summary>
    bool m_paused;

	public bool Paused => m_paused;

    private void Start() 
    {
        TreeCount = 10;
        UpdateTree();

        // OnDestroy removes the same two handlers.
        targetBehaviour.TargetFound += OnTargetFound;
        targetBehaviour.TargetLost += OnTargetLost;
    }

    private void OnDestroy() 
    {
        targetBehaviour.TargetFound -= OnTargetFound;
        targetBehaviour.TargetLost -= OnTargetLost;
    }

    public void StartGame()
    {
        isPlaying = true;
        currentWave = 0;

        // Starts with a full magazine of 10, the same amount Reload refills to.
        m_bulletCount = 10;

        StartCoroutine(StartCountdown());
    }

    private IEnumerator StartCountdown()
    {
        countdownPanel.SetActive(true);
        int countDown = 3;

        countdownText.text = countDown.ToString();

        // Ticks 3, 2, 1: each tick plays SFX 6, waits 1 s plus any paused time, then shows the
        // next number, so 0 is displayed as the loop exits.
        while(countDown > 0)
        {
            SoundHandler.PlaySFX(6);
            countdownAnim.SetTrigger("Action");

            yield return new WaitForSeconds(1f);

			while (Paused)
            {
                yield return new WaitForSeconds(.1f);
            }

            countDown--;
            countdownText.text = countDown.ToString();
        }

        SoundHandler.PlaySFX(7);
        countdownPanel.SetActive(false);

        playPanel.SetActive(true);
        StartCoroutine(SpawnEnemy());

        // FinishCheck first runs 10 s after the countdown and then every 2 s, until CancelInvoke
        // in FinishGame stops it.
        InvokeRepeating("FinishCheck", 10f, 2f);
    }

    void OnTargetFound(TargetAbstractBehaviour behaviour)
    {
        SoundHandler.ChangeBGM(1);
        // While a game runs the flag is left set here, so only SetPause clears a pause raised by
        // OnTargetLost.
        if (!isPlaying)
        {
            m_paused = false;
        }
    }

    void OnTargetLost(TargetAbstractBehaviour behaviour)
    {
        SoundHandler.ChangeBGM(0);
        m_paused = true;
        // Pauses also happen outside a game, but the pause panel only appears during one.
        if(isPlaying)
        {
            pausePanel.SetActive(true);
        }
    }

    public void SetPause(bool value)
    {
        m_paused = value;

    }

    private void FinishGame(bool win)
    {
        isPlaying = false;

        // Stops the repeating FinishCheck so the round cannot finish twice.
        CancelInvoke();

        // This refills the magazine unless it is already full or a charge or reload is running.
        Reload();
        foreach (LumberJackController lc in FindObjectsOfType<LumberJackController>())
        {
            Destroy(lc.gameObject, 2f);
        }

        // Score is 10 per surviving tree, e.g. 7 trees give 70.
        scoreText.text = (TreeCount * 10).ToString();

        shootPowerBar.fillAmount = 0f;
        playPanel.SetActive(false);

        if (TreeCount > 0)
        {
            goodEndPanel.SetActive(true);
        }
        else
        {
            badEndPanel.SetActive(true);
        }
    }

    public void ResetGame()
    {
        TreeCount = 10;
        // Lumberjacks that FinishGame destroys 2 s later still take themselves off the count.
        EnemyCount = FindObjectsOfType<LumberJackController>().Length;

        foreach (GameObject tree in trees)
        {
            // Each tree gets a DamageableTree bound to this handler; lumberjacks only target trees
            // whose Handler is this instance.
            tree.AddComponent<DamageableTree>().Init(this); 
            tree.SetActive(true);
        }
        UpdateTree();
        UpdateEnemy();

        goodEndPanel.SetActive(false);
        badEndPanel.SetActive(false);
        startingPanel.SetActive(true);
    }

    #region Game UI
    [Header("Game UI")]
    [SerializeField] private TextMeshProUGUI enemyCountText;
    [SerializeField] private TextMeshProUGUI treeCountText;

    public void UpdateEnemy()
    {
        enemyCountText.text = EnemyCount.ToString();
    }

    public void UpdateTree()
    {
        treeCountText.text = TreeCount.ToString();
    }
    #endregion

    #region Enemy Wave Handler

    [Header("Enemy Wave Handler")]
    public Transform diorama;
    [SerializeField] private GameObject[] enemyPrefab;
    [SerializeField] private int[] waves;
    [SerializeField] private float[] wavesDelay;

    private IEnumerator SpawnEnemy()
    {
        yield return new WaitForSeconds(3f);
        // Stops early once every tree is gone; a pause only holds the spawner between waves, not
        // within one.
        while(currentWave < waves.Length && TreeCount > 0)
        {
            GameObject enemy;

            for (int i = 0; i < waves[currentWave]; i++)
            {
                // Each enemy appears up to 8 units left or right of the diorama centre, at world
                // height 5 and depth 15, and is then parented to the diorama.
                enemy = Instantiate(enemyPrefab[Random.Range(0, enemyPrefab.Length)], new Vector3(diorama.position.x + Random.Range(-8f, 8f), 5f, 15f), Quaternion.identity);
                enemy.transform.SetParent(diorama);
                // Init registers the enemy, which raises EnemyCount.
                enemy.GetComponent<LumberJackController>().Init(this);

                yield return new WaitForSeconds(Random.Range(.1f, 1f));
            }

            currentWave++;
            // The delay uses the already advanced index, so wavesDelay[i] is the pause before wave
            // i and wavesDelay[0] is never read; no delay follows the last wave.
            if (currentWave < waves.Length)
            {
                yield return new WaitForSeconds(wavesDelay[currentWave]);
            }
            while (Paused)
            {
                yield return new WaitForSeconds(.1f);
            }
            yield return null;
        }
        
    }

    private void FinishCheck()
    {
        // Loss is checked first, so with no trees left the round is lost even when all enemies are
        // gone; a win needs every wave spawned and no enemy left.
        if (TreeCount <= 0)
        {
            FinishGame(false);
        }
        else if(EnemyCount <= 0 && currentWave >= waves.Length)
        {
            FinishGame(true);
        }
    }

    #endregion

    #region Prepare Shooting
    [Header("SHOOTING SYSTEM")]
    [SerializeField] private Transform shootAnchor;
    [SerializeField] private GameObject bulletPrefab;
    int m_bulletCount;
    [SerializeField] private TextMeshProUGUI bulletCountText;
    [SerializeField] private Image shootPowerBar;
    float m_shootPower;

    [SerializeField] private GameObject reloadPanel;
    [SerializeField] private Image reloadBar;
    bool isReloading;

    Coroutine shootCoroutine;

    public void PrepareShoot()
    {
        // With ammo a charge starts; with an empty magazine the press starts a reload instead, and
        // shootCoroutine stays null, so the following Shoot does nothing.
        if(m_bulletCount > 0)
        {
            shootCoroutine = StartCoroutine(GatherShootPower());
        }
        else if (!isReloading)
        {
            Reload();
        }
    }

    private IEnumerator GatherShootPower()
    {
        m_shootPower = 0f;

        // Power rises by 3 per second, so a full charge takes about 1/3 s; the last frame can
        // overshoot 1, e.g. 0.98 + 0.05 = 1.03, and the coroutine ends holding that value.
        while (m_shootPower < 1f)
        {
            m_shootPower += Time.deltaTime * 3f;

            shootPowerBar.fillAmount = m_shootPower;

            yield return null;
        }
    }

    public void Shoot()
    {
        // A Shoot without a prior charge, or a second Shoot, is ignored.
        if (shootCoroutine == null) return;

        StopCoroutine(shootCoroutine);

        // Clearing the handle lets Reload run again, since Reload refuses while a charge is
        // recorded.
        shootCoroutine = null;

        GameObject bullet = Instantiate(bulletPrefab, shootAnchor.position, shootAnchor.rotation);

        // Speed is power × 80, e.g. half a charge (0.5) fires at 40 units per second along the
        // anchor's forward axis.
        bullet.GetComponent<Rigidbody>().velocity = shootAnchor.forward * m_shootPower * 80f;
        
        shootPowerBar.fillAmount = 0f;
        m_bulletCount--;
        bulletCountText.text = m_bulletCount.ToString() + " / 10";
    }

    public void Reload()
    {
        // No reload while charging, while reloading or while the magazine holds 10.
        if (shootCoroutine != null || isReloading || m_bulletCount > 9) return;

        StartCoroutine(Reloading());
    }

    private IEnumerator Reloading()
    {
        // isReloading stops PrepareShoot and Reload from starting a second reload.
        isReloading = true;

        SoundHandler.PlaySFXRepeat(9);

        reloadPanel.SetActive(true);
        float reloadTime = 3f;

        float elapsed = 0f;

        // The bar fills linearly over 3 s, e.g. it is half full at 1.5 s; the looping sound 9
        // plays until then.
        while (elapsed < reloadTime)
        {
            elapsed += Time.deltaTime;

            reloadBar.fillAmount = elapsed / reloadTime;

            yield return null;
        }

        SoundHandler.StopSFX();

        m_bulletCount = 10;
        reloadPanel.SetActive(false);
        bulletCountText.text = m_bulletCount.ToString() + " / 10";

        isReloading = false;
    }

    #endregion

}
