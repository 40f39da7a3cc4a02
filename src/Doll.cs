/*
 * Drives a ragdoll made of DollPart children. Awake indexes the parts by name and subscribes to
 * their hits. StartSimulate fixes holders to nearby bodies with joints, makes the parts physical
 * and fires the launch impulse. While simulating, FixedUpdate tracks rest and motion, air time and
 * flips for score and goals, and picks a behaviour that sets joint springs on named parts.
 * PartOnHit turns part damage into score, bone breaks, slow motion and sounds. Update releases the
 * vehicle once no holder joint remains.
 */
using System;
using System.Collections.Generic;
using ReplaySystem;
using UnityEngine;

public class Doll : MonoBehaviour
{
    /// <summary>
    /// Keys into _parts; they must equal the GameObject names of the DollPart children, since
    /// FindParts keys by name, and lookups like _parts[Spine1] throw if one is missing.
    /// </summary>
    private const string Head = "head";
    private const string Spine1 = "spine1";
    private const string Spine2 = "spine2";
    private const string Spine3 = "spine3";
    private const string ArmLU = "armLU";
    private const string ArmLL = "armLL";
    private const string ArmRU = "armRU";
    private const string ArmRL = "armRL";
    private const string LegLU = "legLU";
    private const string LegLL = "legLL";
    private const string LegRU = "legRU";
    private const string LegRL = "legRL";
    private const string FootR = "footR";
    private const string FootL = "footL";
    
    /// <summary>
    /// When the current air interval began; reset on leaving the ground and after each air award.
    /// </summary>
    private float _startAirTime;
    /// <summary>
    /// Air awards in the current airborne stretch; scales AirScore and drives the scream.
    /// </summary>
    private int _airCount;
    /// <summary>
    /// Running sum of Spine1's z angular velocity, added each fixed step; a flip is counted once
    /// its magnitude passes 360.
    /// </summary>
    private float _rotation;
    /// <summary>
    /// True while Spine1 is slower than 1, so MoveEnd and MoveStart fire only on transitions.
    /// </summary>
    private bool _sleep;
    /// <summary>
    /// One-way latch set the first fixed step the spine is not near a VehiclePart; after that the
    /// vehicle overlap test is skipped.
    /// </summary>
    private bool _leftVehicle;
    private readonly Dictionary<string, DollPart> _parts = new Dictionary<string, DollPart>();
    /// <summary>
    /// Joints made in StartSimulate. Unity removes a joint when it breaks, and CheckHolders depends
    /// on that.
    /// </summary>
    private readonly List<Joint> _holdersJoints = new List<Joint>();
    private string _path;
    /// <summary>
    /// Base scream pitch; Update multiplies it by timeScale so the scream follows slow motion.
    /// </summary>
    private float _screamPitch;
    
    [Space(10)]
    public Transform ArrowStart;
    public Transform ArrowEnd;
    public Transform[] Holders;
    public AudioSource ScreamSound;
    public RandomAudio OuchSound;
    /// <summary>
    /// Used for both break force and break torque of every holder joint.
    /// </summary>
    public int HoldersBreakForce = 100;
    
    [Space(10)]
    public int MinForce = 50;
    public int MaxForce = 600;
    
    [Space(10)]
    public int MinDamage = 20;
    /// <summary>
    /// A hit counts as a bone break only when damage divided by the part's multiplier exceeds this.
    /// </summary>
    public int DamageToBrake = 100;
    public float HitBlinkTime = 0.5f;
    public float HitFadeTime = 2f;
    
    /// <summary>
    /// Matched against DollPart.Desc, not the GameObject name.
    /// </summary>
    public string[] BonesToSlowmo = new [] {"Head", "Spine"};
    
    public int AirScore = 100;
    public int FlipScore = 200;

    [Space(10)] public bool IsUseBehaviour = true;
    public bool IsUseSlowMo = true;
    
    public event Action MoveStart;
    public event Action MoveEnd;
    public event Action<DollPart, int> PartHit;
    public event Action BreakHolders;
    
    private void Awake()
    {
        BrokenBones = new Dictionary<string, int>();
        // Recurses only through children that carry DollPart, so a plain transform cuts off its
        // whole subtree; duplicate names throw on Add.
        FindParts(transform);
        foreach (var dollPart in _parts.Values)
        {
            dollPart.Init(this);
            dollPart.Hit += PartOnHit;
        }
    }

    private void Start()
    {
        _path = ReplayManager.GetGameObjectPath(transform);
    }
    
    private void Update()
    {
        if (ScreamSound.pitch != Time.timeScale*_screamPitch) ScreamSound.pitch = Time.timeScale*_screamPitch;
        
        // Continues only when simulating, still marked as holding, and every holder joint is gone.
        if (!IsSimulating || !IsHoldVehicle || CheckHolders()) return;
        IsHoldVehicle = false; 
        if (BreakHolders != null) BreakHolders();
    }
    
    private void FixedUpdate()
    {
        if (!IsSimulating) return;
        
        if (_parts[Spine1].Rigidbody.velocity.magnitude < 1.0f) 
        { 
            if (!_sleep) { 
                _sleep = true; 
                if (MoveEnd != null) MoveEnd();
            } 
        } else {
            if (_sleep) { 
                _sleep = false; 
                if (MoveStart != null) MoveStart();
            }
        }
        
        var isPrevGrounded = IsGrounded;
        // Air timing restarts only on the grounded-to-airborne edge.
        IsGrounded = _parts[Spine1].CheckForGrounded();
        if (isPrevGrounded && !IsGrounded)
        {
            _startAirTime = Time.time;
            _airCount = 0;
        }
        
        // Every 0.5 s airborne adds AirScore*(1+_airCount): 100, then 200 "air x2", then 300 "air
        // x3".
        if (!IsGrounded && Time.time - _startAirTime > 0.5f)
        {
            _startAirTime = Time.time;
            var msg = "air";
            if (_airCount > 0) msg += " x"+(_airCount + 1);
            if (Game.Instanse != null) Game.Instanse.ScorePanel.AddScore(Mathf.RoundToInt(AirScore*(1+_airCount)), ScoreType.Air, msg, true);
            ++_airCount;
            // Random.Range(2, 4) on ints yields 2 or 3, so a flying doll may scream on its second
            // or third award.
            if (_airCount == UnityEngine.Random.Range(2, 4) && Behaviour == DollBehaviourType.Fly) Scream(UnityEngine.Random.Range(0.75f, 1.0f));
        }
     	
        if (!IsGrounded)
        {
	        TotalAirTime += Time.fixedDeltaTime;
            
	        if (Game.Instanse != null && Game.Instanse.Goal != null  && Game.Instanse.Goal.Type == GoalType.Air) App.UserData.GoalValue.Add(Time.fixedDeltaTime);
        }
        
        // Each full turn adds FlipScore*(1+TotalFlipCount), e.g. 200, then 400 "flip x2"; unlike
        // _airCount this count is never reset.
        _rotation += _parts[Spine1].Rigidbody.angularVelocity.z;
        if (Mathf.Abs(_rotation) > 360)
        {
            _rotation = 0;
            var msg = "flip";
            if (TotalFlipCount > 0) msg += " x"+(TotalFlipCount + 1);
            if (Game.Instanse != null) Game.Instanse.ScorePanel.AddScore(Mathf.RoundToInt(FlipScore*(1+TotalFlipCount)), ScoreType.Flip, msg, true);
            ++TotalFlipCount;
            
            if (Game.Instanse != null && Game.Instanse.Goal != null && Game.Instanse.Goal.Type == GoalType.Flips) App.UserData.GoalValue.Add(1);
        }
        
        var onVehicle = false;
        if (!_leftVehicle)
        {
	        foreach (var col in Physics.OverlapSphere(_parts[Spine1].transform.position, 2.4f))
	        {
		        // A collider counts as vehicle if it or its direct parent has VehiclePart.
		        if (col.GetComponent<VehiclePart>() == null && (col.transform.parent == null || col.transform.parent.GetComponent<VehiclePart>() == null)) continue;
		        onVehicle = true;
		        break;
	        }
        }
        
        if (!_leftVehicle && !onVehicle) _leftVehicle = true;
        
        // Priority: broken head gives Relax; near the vehicle while held, or when no holder joint
        // was ever made, gives OnVehicle; otherwise a sphere projected half a second ahead of the
        // head along the spine's velocity is probed for Ground.
        if (BrokenBones.ContainsKey(Head)) SetBehaviour(DollBehaviourType.Relax);
        else if (onVehicle && (IsHoldVehicle || _holdersJoints.Count == 0)) SetBehaviour(DollBehaviourType.OnVehicle);
        else
        {
	        var isOnGround = false;
	        foreach (var col in Physics.OverlapSphere(_parts[Head].transform.position + _parts[Spine1].Rigidbody.velocity*0.5f, 1.6f))
	        {
		        if (col.GetComponent<Ground>() == null) continue;
		        isOnGround = true;
		        break;
	        }
	        
	        if (!isOnGround && !IsGrounded) SetBehaviour(DollBehaviourType.Fly);
	        else if (_parts[Head].Rigidbody.velocity.magnitude > 3.0f) SetBehaviour(DollBehaviourType.Defence);
	        else SetBehaviour(DollBehaviourType.Relax);
        }
        
        if (Game.Instanse != null && Game.Instanse.Goal != null && Game.Instanse.Goal.Type == GoalType.Velocity)
        {
	        // Stores the highest doubled spine speed seen as the velocity goal value.
	        if (_parts[Spine1].Rigidbody.velocity.magnitude*2 > App.UserData.GoalValue.Value)
		        App.UserData.GoalValue.Set(_parts[Spine1].Rigidbody.velocity.magnitude*2);
        }
    }
    
    private void OnDrawGizmos()
    {
        if (Application.isPlaying)
        {
            switch (Behaviour)
            {
                case DollBehaviourType.Relax: Gizmos.color = Color.white; break;
                case DollBehaviourType.Defence: Gizmos.color = Color.green; break;
                case DollBehaviourType.Fly: Gizmos.color = Color.blue; break;
                case DollBehaviourType.OnVehicle: Gizmos.color = Color.black; break;
            }
        
            // Draws the same look-ahead sphere that FixedUpdate probes for ground.
            Gizmos.DrawWireSphere(_parts[Head].transform.position + _parts[Spine1].rigidbody.velocity*0.5f, 1.6f);
            
            if (!_leftVehicle)
            {
	            Gizmos.color = Color.black;
	            Gizmos.DrawWireSphere(_parts[Spine1].transform.position, 2.4f);
            }
        }
        
        Gizmos.color = Color.yellow;
        if (Holders != null && Holders.Length > 0)
        {
            foreach (var t in Holders) if (t != null) Gizmos.DrawWireSphere(t.position, 0.15f);
        }
        
        if (ArrowEnd == null || !ArrowEnd.gameObject.activeSelf) return;
        
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(ArrowEnd.position, 0.1f);
    }

    private void OnDestroy()
    {
        // убиваем все твины. ибо в этом скрипте используется течина с твинуемым свойством TimeScale
        Go.killAllTweensWithTarget(this);
        foreach (var dollPart in _parts.Values)
        {
            dollPart.Hit -= PartOnHit;
        }
    }
    
    /// <summary>
    /// Wraps Time.timeScale as a property so SlowMo can tween it by the name "TimeScale".
    /// </summary>
    public float TimeScale { get { return Time.timeScale; } set { Time.timeScale = value; } }
    public Dictionary<string, int> BrokenBones { get; private set; }
    public int TotalBoneBreaksCount { get; private set; }
    public int TotalFlipCount { get; private set; }
    public float TotalAirTime { get; private set; }
    public bool IsGrounded { get; private set; }
    public DollBehaviourType Behaviour { get; private set; }
    public bool IsSimulating { get; private set; }
    public bool IsHoldVehicle { get; private set; }
    
    /// <summary>
    /// Takes the first collider within 0.15 of each holder that has a rigidbody and is not a
    /// DollPart, and fixes the holder's parent to it, anchored at the holder's local position.
    /// Holders with no match are skipped. IsHoldVehicle becomes true if at least one joint is made.
    /// </summary>
    public void StartSimulate(float amount)
    {
        IsSimulating = true;
        foreach (var holder in Holders)
        {
            Rigidbody rb = null;
            foreach (var col in Physics.OverlapSphere(holder.transform.position, 0.15f))
            {
                if (col.GetComponent<DollPart>() != null || col.attachedRigidbody == null) continue;
                rb = col.attachedRigidbody;
                break;
            }
            
            if (rb == null) continue;
            
            var h = holder.parent.gameObject.AddComponent<FixedJoint>();
            h.anchor = holder.localPosition;
            h.connectedBody = rb;
            h.breakForce = h.breakTorque = HoldersBreakForce;
            _holdersJoints.Add(h);
            
            IsHoldVehicle = true;
        }
       
        // Always false here, since IsSimulating was just set; the launch impulse below needs
        // non-kinematic bodies to take effect.
        foreach (var dollPart in _parts.Values) dollPart.rigidbody.isKinematic = !IsSimulating;
        
        AddArrowForce(amount);
        _startAirTime = Time.time;
    }
    
    /// <summary>
    /// Does nothing once every holder joint is gone; otherwise drops them all and pushes the spine
    /// up and forward with a fixed force.
    /// </summary>
    public void Eject() 
    {
        if (!CheckHolders()) return;
        foreach (var joint in _holdersJoints) Destroy(joint);
        _parts[Spine1].Rigidbody.AddForce(new Vector3(10000, 50000));
    }
    
    public void SetPose(DollPose pose) { pose.Set(this); }
    
    public void SetBehaviour(DollBehaviourType behaviour)
    {
        // Springs are cleared and reassigned only when the behaviour actually changes, not on
        // every fixed step.
        if (!IsUseBehaviour || Behaviour == behaviour) return;
        
        Behaviour = behaviour;
        foreach (var part in _parts.Values) part.ClearSpring();
        
        switch (behaviour)
        {
            case DollBehaviourType.Defence:
                _parts[ArmLU].SetSpring(new JointSpring {spring = 15, targetPosition = 25});
                _parts[ArmLL].SetSpring(new JointSpring {spring = 10, targetPosition = 65});
                _parts[ArmRU].SetSpring(new JointSpring {spring = 15, targetPosition = 35});
                _parts[ArmRL].SetSpring(new JointSpring {spring = 10, targetPosition = 55});
                _parts[LegLU].SetSpring(new JointSpring {spring = 20, targetPosition = 125});
                _parts[LegLL].SetSpring(new JointSpring {spring = 20, targetPosition = -95});
                _parts[LegRU].SetSpring(new JointSpring {spring = 20, targetPosition = 115});
                _parts[LegRL].SetSpring(new JointSpring {spring = 20, targetPosition = -105});
                _parts[FootL].SetSpring(new JointSpring {spring = 5, targetPosition = 5});
                _parts[FootR].SetSpring(new JointSpring {spring = 5, targetPosition = -5});
                
                _parts[Spine2].SetSpring(new JointSpring {spring = 30, targetPosition = -25});
                _parts[Spine3].SetSpring(new JointSpring {spring = 30, targetPosition = -25});
                _parts[Head].SetSpring(new JointSpring {spring = 20, targetPosition = -25});
                break;
            
            case DollBehaviourType.Fly:
                // Left and right limbs get the same two spring targets in swapped order.
                _parts[ArmLU].SetSpring(new[]{ new JointSpring {spring = 20, damper = 4, targetPosition = 90}, new JointSpring {spring = 20, damper = 4, targetPosition = -30}}, new[]{0.5f, 0.5f});
                _parts[ArmLL].SetSpring(new[]{ new JointSpring {spring = 20, damper = 4, targetPosition = 60}, new JointSpring {spring = 20, damper = 4}}, new[]{0.5f, 0.5f});
                _parts[ArmRU].SetSpring(new[]{ new JointSpring {spring = 20, damper = 4, targetPosition = -30}, new JointSpring {spring = 20, damper = 4, targetPosition = 90}}, new[]{0.5f, 0.5f});
                _parts[ArmRL].SetSpring(new[]{ new JointSpring {spring = 20, damper = 4}, new JointSpring {spring = 20, damper = 4, targetPosition = 60}}, new[]{0.5f, 0.5f});
                
                _parts[LegLU].SetSpring(new[]{ new JointSpring {spring = 30, damper = 6, targetPosition = -25}, new JointSpring {spring = 30, damper = 6, targetPosition = 75}}, new[]{0.5f, 0.5f});
                _parts[LegLL].SetSpring(new[]{ new JointSpring {spring = 30, damper = 6}, new JointSpring {spring = 30, damper = 6, targetPosition = -60}}, new[]{0.5f, 0.5f});
                _parts[LegRU].SetSpring(new[]{ new JointSpring {spring = 30, damper = 6, targetPosition = 75}, new JointSpring {spring = 30, damper = 6, targetPosition = -25}}, new[]{0.5f, 0.5f});
                _parts[LegRL].SetSpring(new[]{ new JointSpring {spring = 30, damper = 6, targetPosition = -60}, new JointSpring {spring = 30, damper = 6}}, new[]{0.5f, 0.5f});
                
                _parts[Spine2].SetSpring(new JointSpring {spring = 30, damper = 6, targetPosition = -10});
                _parts[Spine3].SetSpring(new JointSpring {spring = 30, damper = 6, targetPosition = -10});
                break;
            
            case DollBehaviourType.OnVehicle:
                _parts[ArmLU].SetSpring(10, 1);
                _parts[ArmLL].SetSpring(10, 1);
                _parts[ArmRU].SetSpring(10, 1);
                _parts[ArmRL].SetSpring(10, 1);
                
                _parts[LegLU].SetSpring(20, 2);
                _parts[LegLL].SetSpring(20, 2);
                _parts[LegRU].SetSpring(20, 2);
                _parts[LegRL].SetSpring(20, 2);
                _parts[FootL].SetSpring(20, 2);
                _parts[FootR].SetSpring(20, 2);
                
                _parts[Spine2].SetSpring(30, 3);
                _parts[Spine3].SetSpring(30, 3);
                _parts[Head].SetSpring(20, 2);
                break;
        }
    }
    
    public void SlowMo()
    {
        if (!IsUseSlowMo) return;
        
        // The replay event is recorded even when the user's slow-motion setting is off; only the
        // time change depends on it.
        if (Game.Instanse != null && Game.Instanse.ReplayManager.IsRecording) Game.Instanse.ReplayManager.AddEvent(_path, "SlowMo", null);
        if (!App.UserData.SlowMo.Value) return;
        
        // Kills any earlier TimeScale tween so it cannot fight this one, drops time to 0.2, then
        // eases back to 1 over 1 s after a 0.2 s delay.
        Go.killAllTweensWithTarget(this);
        TimeScale = 0.2f;
        Go.to(this, 1f,new GoTweenConfig().floatProp("TimeScale", 1, false).setDelay(0.2f).setEaseType(GoEaseType.ExpoOut));
    }
    
    public void Scream(float pitch = 1)
    {
        // A scream already playing is left as is, so its pitch does not change midway.
        if (ScreamSound.isPlaying) return;
        _screamPitch = pitch;
        ScreamSound.Play();
        if (Game.Instanse != null && Game.Instanse.ReplayManager.IsRecording) Game.Instanse.ReplayManager.AddEvent(_path, "Scream", pitch);
    }
    
    public void StopScream() { if (ScreamSound.isPlaying) ScreamSound.Stop(); }
    
    public void ClearPartsColor()
    {
        foreach (var part in _parts.Values) part.ClearColorAndBoneVisibility();
    }
    
    private void AddArrowForce(float amount)
    {
        // ArrowEnd is hidden after use, so a second call returns here.
        if (!IsSimulating || ArrowEnd == null || !ArrowEnd.gameObject.activeSelf) return;
        
        var dollParts = Physics.OverlapSphere(ArrowEnd.position, 0.1f);
        if (dollParts.Length == 0) return;
        
        // Colliders that are not doll parts still count in the divisor; e.g. amount 0.5 gives
        // about 325, split over 2 colliders is about 162 each, then scaled by the unnormalised
        // arrow vector.
        var force = UnityEngine.Random.Range(0.9f, 1.1f)*Mathf.Lerp(MinForce, MaxForce, amount)/dollParts.Length;
        for (var i = 0; i < dollParts.Length; i++)
        {
            var part = dollParts[i].GetComponent<DollPart>();
            if (part == null) continue;
            var dir = ArrowEnd.position - ArrowStart.position;
            part.rigidbody.AddForceAtPosition(dir*force, ArrowEnd.position, ForceMode.Impulse);
        }
        ArrowEnd.gameObject.SetActive(false);
    }

    private void PartOnHit(DollPart dollPart, int damageScore)
    {
        if (!IsSimulating) return;
        
        // E.g. damage 250 on a part with multiplier 2 gives 125, which breaks a bone at
        // DamageToBrake 100.
        var resultDamage = damageScore/dollPart.DamageMultiplier; 
       
        if (Game.Instanse != null) Game.Instanse.ScorePanel.AddScore(damageScore, ScoreType.Regular, null, true);
        if (resultDamage > DamageToBrake)
        {
            TotalBoneBreaksCount++;
            if (Array.IndexOf(BonesToSlowmo, dollPart.Desc) > -1) SlowMo();
            if (Game.Instanse != null && Game.Instanse.Goal != null && Game.Instanse.Goal.Type == GoalType.Bones)
            {
	            // An empty Additional counts any broken bone; otherwise only a part whose Desc
	            // matches.
	            if (string.IsNullOrEmpty(Game.Instanse.Goal.Additional)) App.UserData.GoalValue.Add(1);
	            else if (dollPart.Desc == Game.Instanse.Goal.Additional) App.UserData.GoalValue.Add(1);
            }
            
            // The first break of the head also destroys the holder joints, which lets Update raise
            // BreakHolders.
            if (!BrokenBones.ContainsKey(dollPart.name))
            {
                BrokenBones.Add(dollPart.name, 0);
                if (dollPart.name == Head)
                {
                    foreach (var joint in _holdersJoints) Destroy(joint);
                }
            }
            BrokenBones[dollPart.name] += 1;
            // The break bonus grows with repeats on the same bone: ×2 on the first break, ×3 on
            // the second.
            if (Game.Instanse != null) Game.Instanse.ScorePanel.AddScore(damageScore*(BrokenBones[dollPart.name] + 1), ScoreType.BoneBreak, null, true);
        }
        
        // Half the time, for Head or Spine parts with damage above MinDamage and the head intact,
        // plays the ouch sound with resultDamage/(MinDamage*1.5) clamped to 0..1, e.g. 45/30 gives
        // 1.
        if (!ScreamSound.isPlaying && !BrokenBones.ContainsKey(Head) && resultDamage > MinDamage && UnityEngine.Random.Range(0, 2) == 1)
            if (dollPart.Desc == "Head" || dollPart.Desc == "Spine") OuchSound.Play(Mathf.Clamp01(resultDamage/(MinDamage*1.5f)));
        
        if (PartHit != null) PartHit(dollPart, damageScore);
    }
    
    private void FindParts(Transform trnsfrm)
    {
        for (var i = 0; i < trnsfrm.childCount; ++i)
        {
            var part = trnsfrm.GetChild(i).GetComponent<DollPart>();
            if (part == null) continue;
            _parts.Add(part.name, part);
            FindParts(part.transform);
        }
    }
    
    /// <summary>
    /// True while any holder joint still exists; destroyed joints compare equal to null.
    /// </summary>
    private bool CheckHolders() { foreach (var joint in _holdersJoints) if (joint != null) return true; return false; }
}
