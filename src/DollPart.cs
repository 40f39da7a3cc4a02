/*
 * Turns collisions on one ragdoll body part into integer damage, then plays hit and bone-break
 * sounds, flashes the sprite red, briefly shows a bone sprite, emits blood particles and raises
 * Hit. Init must run first, because collisions and Damage do nothing while Doll is null. While the
 * replay manager records, Damage stores "ShowBone" and "ShowDamage" events under the part's
 * hierarchy path, and ShowBone and ShowDamage redraw those effects from the stored text. The
 * SetSpring overloads and ClearSpring override the hinge joint's spring, and ClearSpring restores
 * the values captured in Awake.
 */
using System;
using System.Collections;
using ReplaySystem;
using UnityEngine;

[RequireComponent(typeof(Collider), typeof(SpriteRenderer))]
public class DollPart : GroundDedector
{
    public Doll Doll { get; private set; }
    public float DamageMultiplier { get { return _damageMultiplier; } }
    public string Desc { get { return _desc; } }

    private Color _color;
    private SpriteRenderer _spriteRenderer;

    private Color _boneColor;

    [SerializeField]
    private string _desc;
    [SerializeField]
    private SpriteRenderer _bone;

    [SerializeField, Space(10)]
    private RandomAudio _bodyHit;
    [SerializeField]
    private RandomAudio _boneBreak;

    [SerializeField]
    private float _damageMultiplier = 1f;

    private HingeJoint _joint;
    private bool _useSpring;
    private JointSpring _spring;

    private string _path;

    private float _avTime;

    public event Action<DollPart, int> Hit;

    /// <summary>
    /// Parts with no bone sprite return before the hinge joint is fetched, so every spring method
    /// is a no-op on them.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        _spriteRenderer = GetComponent<SpriteRenderer>();
        _color = _spriteRenderer.color;

        if (_bone == null)
            return;

        _bone.gameObject.SetActive(false);
        _boneColor = _bone.color;

        _joint = GetComponent<HingeJoint>();

        if (_joint == null)
            return;

        _useSpring = _joint.useSpring;
        _spring = _joint.spring;
    }

    /// <summary>
    /// Stops colour tweens that still target this part's renderer and bone once it is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        Go.killAllTweensWithTarget(_spriteRenderer);
        Go.killAllTweensWithTarget(_bone);
    }

    protected override void OnCollisionEnter(Collision collision)
    {
        base.OnCollisionEnter(collision);

        if (Doll == null)
            return;

        // Damage grows with impact speed and is truncated to an int, so a relative speed of 10
        // gives 15.
        var damage = (int)(collision.relativeVelocity.magnitude * 1.5f);

        // One position per contact point, used later as blood emission points.
        var positions = new Vector3[collision.contacts.Length];

        for (var i = 0; i < positions.Length; i++)
        {
            positions[i] = collision.contacts[i].point;
        }

        Damage(damage, positions);
    }

    public void Init(Doll doll)
    {
        Doll = doll;

        transform.parent = Doll.transform;

        _path = ReplayManager.GetGameObjectPath(transform);
    }

    public void Damage(int damage, Vector3[] positions)
    {
        if (Doll == null)
            return;

        // Sound volume is measured against the doll's break threshold: with DamageToBrake 20, a
        // damage of 15 gives 0.45, which is above 0.1, so the hit sound plays.
        var v = damage * 0.6f / Doll.DamageToBrake;

        if (v > 0.1f)
        {
            _bodyHit.Play(v);
        }

        // The bone check uses the raw damage, before this part's multiplier is applied; the blood
        // check below uses the multiplied value.
        if (damage > Doll.DamageToBrake)
        {
            var value = damage * 0.4f / Doll.DamageToBrake;

            _boneBreak.Play(value);

            ShowBone();

            if (Game.Instanse != null && Game.Instanse.ReplayManager.IsRecording)
            {
                Game.Instanse.ReplayManager.AddEvent(_path, "ShowBone");
            }
        }

        // Below MinDamage the flash, blood, "ShowDamage" event and Hit are all skipped, though the
        // sounds and bone may already have played.
        if (damage < Doll.MinDamage)
            return;

        // Sets a dark red tint at once, then tweens back to the original colour after
        // HitBlinkTime; killing earlier tweens first keeps repeated hits from fighting over the
        // colour.
        _spriteRenderer.color = new Color(0.5f, 0.2f, 0.2f);

        Go.killAllTweensWithTarget(_spriteRenderer);

        Go.to(_spriteRenderer, Doll.HitFadeTime, new GoTweenConfig()
        .addTweenProperty(new ColorTweenProperty("color", _color))
        .setDelay(Doll.HitBlinkTime)
        .setEaseType(GoEaseType.ExpoOut));

        damage = Mathf.RoundToInt(damage * _damageMultiplier);

        string desc = string.Empty;

        if (damage > Doll.DamageToBrake)
        {
            var el = ParticlesManager.Get("blood");

            if (el != null)
            {
                // The emission value is damage*(1+multiplier)/10000, so 30 with a multiplier of 1
                // gives 0.006.
                var value = damage * (1 + _damageMultiplier * 1) / 10000f;

                // Builds the replay parameter string from the value, then "_x;y;z" per contact,
                // e.g. "0.006_1;2;0_3;4;0"; it stays empty when no blood was emitted.
                desc += value;

                for (int i = 0; i < positions.Length; i++)
                {
                    el.Emit(positions[i], 0f, value);

                    desc += "_" + positions[i].x + ";" + positions[i].y + ";" + positions[i].z;
                }
            }
        }

        if (Game.Instanse != null && Game.Instanse.ReplayManager.IsRecording)
        {
            Game.Instanse.ReplayManager.AddEvent(_path, "ShowDamage", desc);
        }

        // Listeners receive the damage after the multiplier is applied.
        if (Hit != null)
        {
            Hit(this, damage);
        }
    }

    /// <summary>
    /// Replays a recorded hit: it always flashes the sprite, and with a non-empty string it splits
    /// on '_', so the first item is the emission value and each later item is a ';'-separated
    /// position.
    /// </summary>
    public void ShowDamage(string parameters)
    {
        _spriteRenderer.color = new Color(0.5f, 0.2f, 0.2f);

        Go.killAllTweensWithTarget(_spriteRenderer);

        Go.to(_spriteRenderer, Doll.HitFadeTime, new GoTweenConfig()
        .addTweenProperty(new ColorTweenProperty("color", _color))
        .setDelay(Doll.HitBlinkTime)
        .setEaseType(GoEaseType.ExpoOut));

        if (String.IsNullOrEmpty(parameters))
            return;

        var arr = parameters.Split('_');

        var value = float.Parse(arr[0]);

        var el = ParticlesManager.Get("blood");

        if (el != null)
        {
            for (int i = 1; i < arr.Length; i++)
            {
                var pos = arr[i].Split(';');

                var position = new Vector3(float.Parse(pos[0]), float.Parse(pos[1]), float.Parse(pos[2]));

                el.Emit(position, 0f, value);
            }
        }
    }

    public void ShowBone()
    {
        if (_bone == null)
            return;

        _bone.gameObject.SetActive(true);

        // The bone starts fully transparent and fades to its stored colour over half of
        // HitBlinkTime; the second ping-pong iteration fades it back out, so the whole blink lasts
        // HitBlinkTime before the bone is hidden again.
        var color = _boneColor;
        color.a = 0f;
        _bone.color = color;

        Go.killAllTweensWithTarget(_bone);

        Go.to(_bone, Doll.HitBlinkTime * 0.5f, new GoTweenConfig()
        .colorProp("color", _boneColor)
        .setEaseType(GoEaseType.Linear)
        .setIterations(2, GoLoopType.PingPong)
        .onComplete(tween =>
        {
            _bone.gameObject.SetActive(false);
        }));

        // A part named "head" stops the doll's scream when its bone shows.
        if (name == "head")
        {
            Doll.StopScream();
        }
    }

    /// <summary>
    /// Returns the part to its resting look and stops any running flash or bone blink.
    /// </summary>
    public void ClearColorAndBoneVisibility()
    {
        Go.killAllTweensWithTarget(_spriteRenderer);
        Go.killAllTweensWithTarget(_bone);
        _spriteRenderer.color = _color;
        if (_bone != null)
            _bone.gameObject.SetActive(false);
    }

    /// <summary>
    /// Uses the joint's current angle as the spring target, so the joint holds its present pose.
    /// </summary>
    public void SetSpring(float springForce, float damper = 0)
    {
        if (_joint == null)
            return;

        // Stopping coroutines ends any spring sequence started by the array overload.
        StopAllCoroutines();

        _joint.useSpring = true;
        _joint.spring = new JointSpring
        {
            spring = springForce,
            damper = damper,
            targetPosition = _joint.angle
        };
    }

    public void SetSpring(JointSpring spring)
    {
        if (_joint == null)
            return;

        StopAllCoroutines();

        _joint.useSpring = true;
        _joint.spring = spring;
    }

    /// <summary>
    /// springs and springsDurations are paired by index and must have equal length; otherwise only
    /// a warning is logged and nothing changes.
    /// </summary>
    public void SetSpring(JointSpring[] springs, float[] springsDurations)
    {
        if (_joint == null)
            return;

        if (springs.Length != springsDurations.Length)
        {
            Debug.LogWarning("Springs count not equals durations count!");
            return;
        }

        StopAllCoroutines();
        StartCoroutine(SpringsCoroutine(springs, springsDurations));
    }

    public void ClearSpring()
    {
        if (_joint == null)
            return;

        StopAllCoroutines();

        _joint.useSpring = _useSpring;
        _joint.spring = _spring;
    }

    /// <summary>
    /// Cycles through the springs forever, holding each one for its paired number of seconds; only
    /// StopAllCoroutines, called from another SetSpring or from ClearSpring, ends it.
    /// </summary>
    private IEnumerator SpringsCoroutine(JointSpring[] springs, float[] springsDurations)
    {
        _joint.useSpring = true;

        while (true)
        {
            for (var i = 0; i < springs.Length; i++)
            {
                _joint.spring = springs[i];

                yield return new WaitForSeconds(springsDurations[i]);
            }
        }
    }
}
