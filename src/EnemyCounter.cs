    /*
     * Tracks the live enemy count and measures kill streaks. Enemy.Start adds one through
     * CountEnemies and each death subtracts one, and any negative amount also counts one kill
     * toward the streak check. A streak succeeds when enemiesToKill kills land within timeWindow
     * seconds of the window start. After that the window restarts and the target rises by two.
     */
    using FMODUnity;
    using UnityEngine;

public class EnemyCounter : MonoBehaviour
    {
        public int maxNumberOfEnemies = 10;
        public int currentNumberOfEnemies;

        [SerializeField] private float timeWindow = 1;
        [SerializeField] private int enemiesToKill = 25;

        private int enemiesKilled = 0;
        private float startTime;

        private BoxCollider2D playerSFXCollider;

        private float m_ScaleX;
        private float m_ScaleY;

        private bool hasFirstEnemyBeenKilled = false;

        private void Start ()
        {
            currentNumberOfEnemies = 0;
            // The first window starts here rather than at the first kill, so a first kill more
            // than timeWindow after load goes to the expiry branch and starts a fresh window.
            startTime = Time.time;
            m_ScaleX = 1;
            m_ScaleY = 1;
        }

        private void OnDestroy()
        {
           hasFirstEnemyBeenKilled = false;
        }

        /// <summary>
        /// A negative amount counts as exactly one kill whatever its size, while the total changes
        /// by the full amount.
        /// </summary>
        public void CountEnemies(int amount)
        {
            if (amount < 0)
            {
                enemyKilled();
            }
            currentNumberOfEnemies += amount;
        }

        private void enemyKilled()
        {
            enemiesKilled ++;
            checkKillCondition();
        }

        private void checkKillCondition()
        {
            // With the defaults of 25 kills and 1 second, reaching 25 kills no later than 1 second
            // after startTime fires the stinger, zeroes the count, restarts the window and raises
            // the target to 27. A kill inside the window that does not reach the target only adds
            // to the count.
            if(enemiesKilled >= enemiesToKill && Time.time - startTime <= timeWindow)
            {
                selectAndPlayComboMusicStinger();

                enemiesKilled = 0;
                startTime = Time.time;
                enemiesToKill += 2;
            }
            else if (Time.time - startTime > timeWindow)
            {
                // This kill opens the new window.
                enemiesKilled = 1;
                startTime = Time.time;
            }
        }

        private void selectAndPlayComboMusicStinger()
        {
        }

        private void resizePlayerSFXCollider()
        {
            if (playerSFXCollider)
            {
                if (currentNumberOfEnemies < 8)
                {
                    m_ScaleX = 60;
                    m_ScaleY = 60;
                    playerSFXCollider.size = new Vector2(m_ScaleX, m_ScaleY);
                }
                else if (currentNumberOfEnemies < 25)
                {
                    m_ScaleX = 40;
                    m_ScaleY = 40;
                    playerSFXCollider.size = new Vector2(m_ScaleX, m_ScaleY);
                }
                else if (currentNumberOfEnemies < 50)
                {
                    m_ScaleX = 20f;
                    m_ScaleY = 20f;
                    playerSFXCollider.size = new Vector2(m_ScaleX, m_ScaleY);
                }
                else if (currentNumberOfEnemies < 75)
                {
                    m_ScaleX = 15;
                    m_ScaleY = 15;
                    playerSFXCollider.size = new Vector2(m_ScaleX, m_ScaleY);
                }
                else if (currentNumberOfEnemies < 100)
                {
                    m_ScaleX = 10f;
                    m_ScaleY = 10f;
                    playerSFXCollider.size = new Vector2(m_ScaleX, m_ScaleY);
                }
                else if (currentNumberOfEnemies < 150)
                {
                    m_ScaleX = 5;
                    m_ScaleY = 5;
                    playerSFXCollider.size = new Vector2(m_ScaleX, m_ScaleY);
                }
                else if (currentNumberOfEnemies >= 150)
                {
                    m_ScaleX = 2;
                    m_ScaleY = 2;
                    playerSFXCollider.size = new Vector2(m_ScaleX, m_ScaleY);
                }
            }
            else
            {
                return;
            }
        }
    }
