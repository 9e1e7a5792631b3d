/*
 * Builds enemy, egg and cannon prefabs in code, spawns copies next to the player in a running
 * level, and drives their damage, death, drops and kill counting. Contacts are not left to
 * physics: collision and trigger messages are sent directly. Shoot places a real player bullet on
 * the target, stamps it with the player's owner id and reports the contact to both sides through
 * Collide, so each Shoot is one hit. Spawn runs one frame after instantiating so start-up code has
 * run before assertions. RunKills reads the run's kill stat, which most tests compare to show that
 * a death is counted only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FMODUnity;
using Pathfinding;
using TMPro;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Enemies and hazards in a level scene with its goal (Level); their prefabs are built
/// under its prefab holder. Bullets are the player's gun prefab; contacts are reported by the
/// host as the physics would.
/// </summary>
public class J11_EnemyTests : GameTest
{
    /// <summary>
    /// Level of the current test, set by LoadLevel. Every test calls LoadLevel first.
    /// </summary>
    private Level m_level;

    private static int RunKills => GameStateService.Instance.GetStatValueWithID(GameStateService.STAT_RUN_ENEMIESKILLED);

    private void LoadLevel()
    {
        BootToMenu();
        m_level = Level.Run();
        // A hundred frames let the level settle before anything is spawned.
        PlayerLoopHost.RunFrames(100);
    }

    /// <summary>
    /// Offsets along x only. Negative values place a spawn to the player's left; for example, -8
    /// gives eight units left.
    /// </summary>
    private Vector3 NearPlayer(float _dx)
    {
        return m_level.Player.transform.position + new Vector3(_dx, 0, 0);
    }

    /// <summary>
    /// The path component defaults to AIPath, and the demon test passes its own type. Health and
    /// max health are set together so a copy starts at full health.
    /// </summary>
    private T EnemyPrefab<T>(int _health = 1, Type _path = null) where T : Enemy
    {
        GameObject go = Level.Prefab(typeof(T).Name, _path ?? typeof(AIPath), typeof(CircleCollider2D));
        go.tag = TagsConstants.ENEMY_TAG;
        T enemy = go.AddComponent<T>();
        enemy.health = enemy.maxHealth = _health;
        enemy.aiPath = go.GetComponent<AIPath>();
        enemy.deathEffect = Level.Prefab("DeathEffect");
        enemy.shield = Level.Child(go.transform, "Shield");
        // The shield child starts hidden. ActivateShield shows it, and the shield tests expect a
        // later hit to hide it again.
        enemy.shield.SetActive(false);
        enemy.shieldParticles = Level.Prefab("ShieldParticles");
        return enemy;
    }

    /// <summary>
    /// The hatch time is passed straight through. The egg test uses 1 to see hatching, and the
    /// machine test uses 60 so hatching cannot interfere.
    /// </summary>
    private Egg EggPrefab(float _timeToHatch)
    {
        GameObject go = Level.Prefab("Egg", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(SpriteRenderer), typeof(Egg));
        go.tag = TagsConstants.EGG_TAG;
        Egg egg = go.GetComponent<Egg>();
        egg.timeToHatch = _timeToHatch;
        egg.spawneeToHatch = Level.Prefab("Chick");
        egg.deathEffect = Level.Prefab("EggShards");
        egg.mySpriteRenderer = go.GetComponent<SpriteRenderer>();
        egg.myCircleCollider2D = go.GetComponent<CircleCollider2D>();
        egg.crackparticles = Level.Child(go.transform, "Crack", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        egg.objectForSound = go;
        return egg;
    }

    private Cannon CannonPrefab()
    {
        GameObject go = Level.Prefab("Cannon", typeof(CircleCollider2D), typeof(Cannon));
        Cannon cannon = go.GetComponent<Cannon>();
        // The cannon fires a BulletScript prefab tagged as a bullet and allowed to kill the
        // player, so its hits take the same bullet paths as the player's shots.
        cannon.ActiveBullet = Level.Prefab("CannonBullet", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(BulletScript));
        cannon.ActiveBullet.tag = TagsConstants.BULLET_TAG;
        cannon.ActiveBullet.GetComponent<BulletScript>().canKillPlayer = true;
        // A range of 10 covers a player four units away. The short cooldown and wind-up fit inside
        // the frame budgets of the cannon test.
        cannon.distanceToStartShooting = 10;
        cannon.shootingCooldown = 1;
        cannon.windUpDuration = 0.5f;
        cannon.aimTransform = Level.Child(go.transform, "Aim").transform;
        cannon.aimGunEndPointTransform = Level.Child(cannon.aimTransform, "GunEnd").transform;
        cannon.gunTrail = Level.Child(cannon.aimTransform, "GunTrail");
        cannon.aimLaserLineRenderer = Level.Child(cannon.aimTransform, "AimLaser");
        cannon.shootingParticles = Level.Prefab("ShootingParticles");
        cannon.windUpParticles = Level.Prefab("WindUpParticles");
        cannon.deathEffect = Level.Prefab("CannonExplosion");
        // Sets a non-public field by name. The cannon test expects the cannon's shots to carry
        // this transform's id as their OwnerID.
        Scenes.Set(cannon, "owner", go.transform);
        return cannon;
    }

    /// <summary>
    /// Instantiates a copy of the prefab and runs one frame so the copy's start-up code has run
    /// before the test inspects it.
    /// </summary>
    private static T Spawn<T>(T _prefab, Vector3 _position) where T : Component
    {
        T spawned = Object.Instantiate(_prefab, _position, Quaternion.identity);
        PlayerLoopHost.RunFrame();
        return spawned;
    }

    /// <summary>
    /// A player bullet reaching the target.
    /// </summary>
    private GameObject Shoot(Component _target, GameObject _bulletPrefab = null)
    {
        // Defaults to the player's first bullet type. Spawning the bullet on the target removes
        // any travel time from the test.
        GameObject bullet = Object.Instantiate(_bulletPrefab ?? m_level.Player.GetComponent<PlayerAimGun>().bulletTypes[0], _target.transform.position, Quaternion.identity);
        // Stamps the bullet with the same owner id the player's gun gives its own shots.
        bullet.GetComponent<BulletScript>().InjectOwnerID(m_level.Player.transform.GetInstanceID());
        Collide(bullet, _target.gameObject);
        return bullet;
    }

    private static void Collide(GameObject _a, GameObject _b, params ContactPoint2D[] _contacts)
    {
        // Each side gets a Collision2D naming the other side's collider and body, and both share
        // the given contact points. DontRequireReceiver lets either side have no handler.
        _a.SendMessage("OnCollisionEnter2D", new Collision2D { collider = _b.GetComponent<Collider2D>(), rigidbody = _b.GetComponent<Rigidbody2D>(), contacts = _contacts }, SendMessageOptions.DontRequireReceiver);
        _b.SendMessage("OnCollisionEnter2D", new Collision2D { collider = _a.GetComponent<Collider2D>(), rigidbody = _a.GetComponent<Rigidbody2D>(), contacts = _contacts }, SendMessageOptions.DontRequireReceiver);
    }

    private static int Count(string _name)
    {
        // Matches the "(Clone)" suffix, so only instantiated copies count and the prefab under the
        // holder never does.
        return Object.FindObjectsOfType<Transform>().Count(t => t.name == _name + "(Clone)");
    }

    [Fact]
    public void EnemyShotUntilDeadIsCountedOnceAndDrops()
    {
        LoadLevel();
        // Two health points. The first kill test shows that a second hit in the same frame removes
        // no further point.
        Enemy prefab = EnemyPrefab<Enemy>(2);
        prefab.dropKronobit = true;
        prefab.kronosObject = m_level.Kronit;
        // With a chance of 1000 the test expects exactly one heart after the kill.
        prefab.chanceToDropLife = 1000;
        prefab.extraLifeGameObject = Level.Prefab("Heart");
        Enemy enemy = Spawn(prefab, NearPlayer(-8));
        Assert.Equal(1, m_level.Counter.currentNumberOfEnemies);

        GameObject first = Shoot(enemy);
        // Two hits in the same frame remove one point only, leaving health at 1.
        Shoot(enemy);
        Assert.Equal(1, enemy.health);
        PlayerLoopHost.RunFrames(10);
        // The first bullet is destroyed within those ten frames.
        Assert.True(first == null);
        // After the ten frames a hit lands again and kills the enemy.
        Shoot(enemy);
        PlayerLoopHost.RunFrame();

        // One death removes the enemy, adds one kill to both the run and global stats, lowers the
        // level counter to zero, and leaves one heart, one death effect and one kronobit.
        Assert.True(enemy == null);
        Assert.Equal(1, RunKills);
        Assert.Equal(1, GameStateService.Instance.GetStatValueWithID(GameStateService.STAT_GLOBAL_ENEMIESKILLED));
        Assert.Equal(0, m_level.Counter.currentNumberOfEnemies);
        Assert.Equal(1, Count("Heart"));
        Assert.Equal(1, Count("DeathEffect"));
        Assert.Single(Object.FindObjectsOfType<KronoBit>());
    }

    [Fact]
    public void ShieldStartUpWaitAndLavaResistanceHoldOffDamage()
    {
        LoadLevel();
        Enemy prefab = EnemyPrefab<Enemy>(3);
        // Three health, the start-up wait, lava resistance and a shield let the test separate each
        // kind of protection.
        prefab.WaitOneSecondToTakeDamage = true;
        prefab.lavaResistent = true;
        Enemy enemy = Spawn(prefab, NearPlayer(-8));
        enemy.ActivateShield();

        // This hit comes one frame after spawning, and the start-up wait keeps even the shield up.
        Shoot(enemy);
        Assert.True(enemy.shieldIsActive);
        PlayerLoopHost.RunFrames(20);
        // Lava contact leaves a lava-resistant enemy's health at 3.
        GameObject lava = new GameObject("Lava", typeof(BoxCollider2D)) { tag = TagsConstants.LAVA_TAG };
        Collide(lava, enemy.gameObject);
        Assert.Equal(3, enemy.health);

        // This hit is spent on the shield, which goes down with one particle effect while health
        // stays at 3. Only the hit ten frames later takes a point.
        Shoot(enemy);
        Assert.False(enemy.shieldIsActive);
        Assert.False(enemy.shield.activeSelf);
        Assert.Equal(1, Count("ShieldParticles"));
        Assert.Equal(3, enemy.health);
        PlayerLoopHost.RunFrames(10);
        Shoot(enemy);
        Assert.Equal(2, enemy.health);
    }

    [Fact]
    public void ComboKillsOpenOneBlackHoleAndDropsFollowTheirRules()
    {
        LoadLevel();
        // The upgrade enum is cast to the int index that the stack setter takes.
        GameStateService.Instance.SetUpgradeStack((int)Upgrades.BlackHole, 1);
        GameStateService.Instance.SetUpgradeStack((int)Upgrades.PocketDucky, 1);
        Enemy prefab = EnemyPrefab<Enemy>();
        prefab.aiPath.maxSpeed = 4;
        prefab.blackHole = Level.Prefab("BlackHole", typeof(CircleCollider2D), typeof(BlackHole));
        prefab.blackHole.tag = TagsConstants.BLACK_HOLE_TAG;
        prefab.pocketDuck = Level.Prefab("PocketDuck");
        prefab.basechanceToDropPocketDucky = 1;
        prefab.EnemyCloudy = true;
        prefab.cloudPlatform = Level.Prefab("Cloud", typeof(CloudPlatform));
        prefab.cloudPlatform.GetComponent<CloudPlatform>().cloudDuration = 1;
        Level.Child(prefab.cloudPlatform.transform, "Sprite", typeof(SpriteRenderer));
        // Seven enemies in a row at x offsets -8 to -14. The first six are shot to build a combo,
        // and the seventh is left for the hole.
        Enemy[] enemies = Enumerable.Range(0, 7).Select(i => Object.Instantiate(prefab, NearPlayer(-8 - i), Quaternion.identity)).ToArray();
        PlayerLoopHost.RunFrame();
        // The fifth enemy's position is read before the shots destroy it, and the hole is expected
        // to open exactly there.
        Vector3 fifth = enemies[4].transform.position;

        foreach (Enemy enemy in enemies.Take(6))
        {
            Shoot(enemy);
        }
        PlayerLoopHost.RunFrame();
        // Six kills in a row open exactly one hole, leave the combo counter at 1, drop one pocket
        // duck and leave one cloud per kill.
        BlackHole hole = Assert.Single(Object.FindObjectsOfType<BlackHole>());
        Assert.Equal(fifth, hole.transform.position);
        Assert.Equal(1, Player.comboCounter);
        Assert.Equal(1, Count("PocketDuck"));
        Assert.Equal(6, Count("Cloud"));

        // The survivor caught by the hole crawls and is pulled in until the hole collapses.
        Enemy caught = enemies[6];
        // Both trigger messages are sent: the hole registers the enemy, and the enemy, staying in
        // the hole, drops from maxSpeed 4 to 1.
        hole.SendMessage("OnTriggerEnter2D", caught.GetComponent<Collider2D>());
        caught.SendMessage("OnTriggerStay2D", hole.GetComponent<Collider2D>());
        Assert.Equal(1f, caught.aiPath.maxSpeed);
        float distance = Vector3.Distance(caught.transform.position, hole.transform.position);
        PlayerLoopHost.RunFrames(30);
        // After 30 frames the caught enemy is closer to the hole than before.
        Assert.True(Vector3.Distance(caught.transform.position, hole.transform.position) < distance);
        // Waits up to 200 frames for the hole to remove itself. Afterwards the static active flag
        // is clear, the enemy's speed is back to 4, and the clouds, with a duration of 1, are
        // gone.
        Assert.True(PlayerLoopHost.RunUntil(() => hole == null, 200));
        Assert.False(BlackHole.blackHoleIsCurrentlyActive);
        Assert.Equal(4f, caught.aiPath.maxSpeed);
        Assert.Equal(0, Count("Cloud"));
    }

    [Fact]
    public void DemonStopsInRangeFiresOnceAndLeavesAnEggWhenKilled()
    {
        LoadLevel();
        EnemyDemon prefab = EnemyPrefab<EnemyDemon>(1, typeof(AIPathDemon));
        GameObject go = prefab.gameObject;
        prefab.path = go.GetComponent<AIPathDemon>();
        // An end distance of 8 with the demon spawned five units right means it is already in
        // range, so its path stops moving within two frames.
        prefab.path.endReachedDistance = 8;
        prefab.aiDestinationSetter = go.AddComponent<AIDestinationSetter>();
        prefab.aiDestinationSetter.target = m_level.Player.transform;
        prefab.attackTime = 4;
        prefab.shootingDelay = 0.5f;
        prefab.deathDelay = 0.5f;
        prefab.bulletPrefab = Level.Prefab("DemonBullet", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(BulletDemon));
        prefab.windUpParticles = Level.Prefab("WindUpParticles");
        prefab.damageEffect = Level.Prefab("DamageEffect");
        // One child serves as the shoot position, the wind-up particle spot and the rotation
        // anchor.
        prefab.shootPos = prefab.windUpParticlesPos = prefab.rotationAnchor = Level.Child(go.transform, "ShootPos").transform;
        prefab.sr = Level.Child(go.transform, "Sprite", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        prefab.animator = go.AddComponent<Animator>();
        // The collider is listed for deactivation on death, which the kill step checks.
        prefab.deactivateOnDeath = new Component[] { go.GetComponent<CircleCollider2D>() };
        // The demon's egg is an egg prefab with hatch time 5. The dropped egg is expected to have
        // spawnDelay 0.1.
        prefab.demonEggGameObject = EggPrefab(5).gameObject;
        Scenes.Set(prefab, "demonDuckWindUpSFXGO", Level.Child(go.transform, "WindUpSFX", typeof(StudioEventEmitter)));
        EnemyDemon demon = Spawn(prefab, NearPlayer(5));

        PlayerLoopHost.RunFrames(2);
        Assert.False(demon.path.canMove);
        PlayerLoopHost.RunFrames(90);
        // Within 90 frames exactly one demon shot exists. It is owned by the demon, can kill the
        // player and moves left toward the player.
        BulletDemon shot = Assert.Single(Object.FindObjectsOfType<BulletDemon>());
        Assert.True(shot.canKillPlayer);
        Assert.Equal(demon.transform.GetInstanceID(), shot.OwnerID);
        Assert.True(shot.GetComponent<Rigidbody2D>().velocity.x < 0);

        // One hit at health 1 marks the demon dead and disables its collider, but the object lasts
        // until its death delay ends. The kill count stays 1 across both stages.
        Shoot(demon);
        Assert.True(demon.dead);
        Assert.Equal(1, RunKills);
        Assert.False(demon.GetComponent<CircleCollider2D>().enabled);
        PlayerLoopHost.RunFrames(40);
        Assert.True(demon == null);
        Assert.Equal(0.1f, Assert.Single(Object.FindObjectsOfType<Egg>()).spawnDelay);
        Assert.Equal(1, RunKills);
    }

    [Fact]
    public void CannonFiresAfterItsWindUpIgnoresItsOwnShotsAndDiesOnce()
    {
        LoadLevel();
        Cannon cannon = Spawn(CannonPrefab(), NearPlayer(4));

        // Waits up to 120 frames for the aim laser to show during wind-up. It is hidden again once
        // the cannon has fired.
        Assert.True(PlayerLoopHost.RunUntil(() => cannon.aimLaserLineRenderer.activeSelf, 120));
        PlayerLoopHost.RunFrames(40);
        Assert.False(cannon.aimLaserLineRenderer.activeSelf);
        // Single picks the one shot owned by the cannon.
        BulletScript shot = Object.FindObjectsOfType<BulletScript>().Single(b => b.OwnerID == cannon.transform.GetInstanceID());
        Assert.True(shot.GetComponent<Rigidbody2D>().velocity.x < 0);

        // The cannon's own shot hitting it leaves both intact: the shot survives and health stays
        // at 1.
        Collide(shot.gameObject, cannon.gameObject);
        PlayerLoopHost.RunFrame();
        Assert.True(shot != null);
        Assert.Equal(1, cannon.health);

        // Two player hits in one frame destroy the cannon. One kill and one explosion show that it
        // died only once.
        Shoot(cannon);
        Shoot(cannon);
        PlayerLoopHost.RunFrame();
        Assert.True(cannon == null);
        Assert.Equal(1, RunKills);
        Assert.Equal(1, Count("CannonExplosion"));
    }

    [Fact]
    public void EggsHatchUnlessBrokenAndABreakCountsOnce()
    {
        LoadLevel();
        // Both eggs hatch after 1. The nearer egg is left to hatch and the farther one is broken.
        Egg prefab = EggPrefab(1);
        Egg hatching = Spawn(prefab, NearPlayer(-8));
        Egg broken = Spawn(prefab, NearPlayer(-10));
        PlayerLoopHost.RunFrame();
        Assert.True(broken.myCircleCollider2D.enabled);

        // Two hits in one frame break the egg once, for one kill.
        Shoot(broken);
        Shoot(broken);
        PlayerLoopHost.RunFrame();
        Assert.True(broken == null);
        Assert.Equal(1, RunKills);

        // A chick appears within 90 frames and the hatching egg hides its sprite. The egg is gone
        // 61 frames later without adding a kill.
        Assert.True(PlayerLoopHost.RunUntil(() => Count("Chick") == 1, 90));
        Assert.False(hatching.mySpriteRenderer.enabled);
        PlayerLoopHost.RunFrames(61);
        Assert.True(hatching == null);
        Assert.Equal(1, RunKills);
    }

    [Fact]
    public void ChargedMachineClearsTheLevel()
    {
        LoadLevel();
        Enemy prefab = EnemyPrefab<Enemy>();
        Enemy loose = Spawn(prefab, NearPlayer(-8));
        // The flag is set on the shared prefab after the first spawn, so only the second copy is
        // caged.
        prefab.cagedDuck = true;
        Enemy caged = Spawn(prefab, NearPlayer(-9));
        Cannon cannon = Spawn(CannonPrefab(), NearPlayer(-30));
        Egg egg = Spawn(EggPrefab(60), NearPlayer(-12));

        // Charging destroys the loose enemy, the distant cannon and the egg within one frame. Two
        // kills are counted, and the caged enemy stays in the level counter.
        m_level.ChargeMachine();
        PlayerLoopHost.RunFrame();

        Assert.True(loose == null && cannon == null && egg == null);
        Assert.False(caged == null);
        Assert.Equal(2, RunKills);
        Assert.Equal(1, m_level.Counter.currentNumberOfEnemies);
    }

    [Fact]
    public void ChainExplosionKillsAreCountedOnce()
    {
        // A fixed seed makes the blast's random choices repeat on every run.
        Random.InitState(3);
        LoadLevel();
        GameObject blast = Level.Prefab("MegaExplosion", typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(MegaExplosionChain));
        blast.tag = TagsConstants.MEGA_EXPLOSION_TAG;
        MegaExplosionChain chain = blast.GetComponent<MegaExplosionChain>();
        chain.SecondsToWait = 0.5f;
        chain.disableCollDelay = 0.1f;
        chain.particlesPrefab = Level.Prefab("ExplosionParticles");
        chain.TintColors = new List<Color> { Color.red };
        Enemy prefab = EnemyPrefab<Enemy>();
        prefab.chainDelay = 0.1f;
        prefab.chainExplosion = blast;
        Enemy first = Spawn(prefab, NearPlayer(-8));
        Enemy[] near = { Spawn(prefab, NearPlayer(-9)), Spawn(prefab, NearPlayer(-10)) };
        // The fourth enemy gets a shield and is expected to survive the chain.
        Enemy shielded = Spawn(prefab, NearPlayer(-11));
        shielded.ActivateShield();

        // An explosive bullet kills the first enemy; its blast reaches the others.
        GameObject bullet = Level.Prefab("ExplosiveBullet", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(BulletScript));
        bullet.GetComponent<BulletScript>().explosionOnImpact = blast;
        Shoot(first, bullet);
        PlayerLoopHost.RunFrame();
        MegaExplosionChain explosion = Assert.Single(Object.FindObjectsOfType<MegaExplosionChain>());
        // Append puts the shielded enemy after the two near ones, and each receives the blast's
        // trigger message.
        foreach (Enemy enemy in near.Append(shielded))
        {
            explosion.SendMessage("OnTriggerEnter2D", enemy.GetComponent<Collider2D>());
        }
        PlayerLoopHost.RunFrames(30);

        Assert.True(near.All(e => e == null));
        Assert.False(shielded == null);
        // Three kills, the first enemy plus the two near ones, each counted once. The shielded
        // enemy survives and remains in the counter.
        Assert.Equal(3, RunKills);
        Assert.Equal(1, m_level.Counter.currentNumberOfEnemies);
    }

    [Fact]
    public void BulletsBreakTilesAndWallsAndThePathGraphIsRescannedOncePerFrame()
    {
        LoadLevel();
        GameObject walls = new GameObject("Destructible", typeof(Tilemap), typeof(BoxCollider2D));
        Tilemap map = walls.GetComponent<Tilemap>();
        // Two tiles in adjacent cells 0 and 1 of the same row.
        map.SetTile(new Vector3Int(0, 0, 0), ScriptableObject.CreateInstance<Tile>());
        map.SetTile(new Vector3Int(1, 0, 0), ScriptableObject.CreateInstance<Tile>());
        Scenes.Set(walls.AddComponent<DestructableTile>(), "destructibleTile_BreakingSFX", EventReference.Find("event:/TileBreak"));
        PlayerLoopHost.RunFrame();
        int scans = AstarPath.active.ScanCount;

        GameObject bulletPrefab = m_level.Player.GetComponent<PlayerAimGun>().bulletTypes[0];
        // Contact points at x 0.5 and 1.5 lie in cells 0 and 1, just below the row, with an upward
        // normal. Both tiles are expected to go.
        Collide(Object.Instantiate(bulletPrefab), walls, new ContactPoint2D(new Vector2(0.5f, -0.05f), Vector2.up));
        Collide(Object.Instantiate(bulletPrefab), walls, new ContactPoint2D(new Vector2(1.5f, -0.05f), Vector2.up));
        PlayerLoopHost.RunFrame();
        Assert.False(map.HasTile(new Vector3Int(0, 0, 0)) || map.HasTile(new Vector3Int(1, 0, 0)));
        // Two breaks in one frame trigger one path graph scan, not two.
        Assert.Equal(scans + 1, AstarPath.active.ScanCount);

        // A duck wall takes one hit per cooldown and shows its health; broken, it counts as a kill.
        GameObject wallObject = new GameObject("DuckWall", typeof(BoxCollider2D), typeof(TextMeshProUGUI));
        // The wall is inactive while its fields are set, so its start-up code reads them once it
        // is activated.
        wallObject.SetActive(false);
        DuckWall wall = wallObject.AddComponent<DuckWall>();
        wall.initialHealth = 2;
        wall.damageCooldown = 0.5f;
        wall.healthUI = wallObject.GetComponent<TextMeshProUGUI>();
        wallObject.SetActive(true);
        PlayerLoopHost.RunFrame();
        Shoot(wall);
        Shoot(wall);
        // Two hits in one frame take one of two health points, shown as "1". After 31 frames a
        // third hit breaks the wall and counts one kill.
        Assert.Equal("1", wall.healthUI.text);
        PlayerLoopHost.RunFrames(31);
        Shoot(wall);
        PlayerLoopHost.RunFrame();
        Assert.True(wall == null);
        Assert.Equal(1, RunKills);
    }

    [Fact]
    public void IdleSoundsTakeTheFreeSeatsAndTheGhostSwitchesItsSound()
    {
        LoadLevel();
        // With a single seat, only one enemy may hold an idle sound.
        SFXSeatsManager.Instance.maxEnemySeats = 1;
        Enemy prefab = EnemyPrefab<Enemy>();
        GameObject go = prefab.gameObject;
        go.AddComponent<Rigidbody2D>();
        // Non-public sound fields are set by name on the prefab.
        Scenes.Set(prefab, "objectForSound", go);
        Scenes.Set(prefab, "enemyIdleSound", EventReference.Find("event:/GhostIdle"));
        EnemyGhost ghost = go.AddComponent<EnemyGhost>();
        ghost.enemyCollider = go.GetComponent<Collider2D>();
        ghost.animator = go.AddComponent<Animator>();
        Scenes.Set(ghost, "objectForSound", go);
        Enemy first = Spawn(prefab, NearPlayer(-2));
        Enemy second = Spawn(prefab, NearPlayer(-3));
        PlayerLoopHost.RunFrame();

        // Exactly one idle instance exists, held by the first enemy; the second enemy has none.
        FMOD.Studio.EventInstance idle = Assert.Single(RuntimeManager.CreatedInstances, i => i.Path == "event:/GhostIdle");
        Assert.True(first.enemyIdleSoundInstance.isValid());
        Assert.False(second.enemyIdleSoundInstance.isValid());
        // The ghost parameter reads 0 while the collider is on and 1 once the ghost has turned its
        // collider off.
        idle.getParameterByName("GhostEnemy_TangibleBool", out float intangible);
        Assert.Equal(0f, intangible);
        Assert.True(PlayerLoopHost.RunUntil(() => !first.GetComponent<Collider2D>().enabled, 150));
        idle.getParameterByName("GhostEnemy_TangibleBool", out intangible);
        Assert.Equal(1f, intangible);

        Assert.True(PlayerLoopHost.RunUntil(() => first.GetComponent<Collider2D>().enabled, 150));
        // Killing the first enemy frees the seat, and within two frames the second enemy takes it.
        Shoot(first);
        PlayerLoopHost.RunFrames(2);
        Assert.True(second.enemyIdleSoundInstance.isValid());
    }
}
