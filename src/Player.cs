using System;
using UnityEngine;

/// <summary>
/// The bird. Until its own movement is written it moves with PhysicsObject's default test movement.
/// </summary>
public class Player : PhysicsObject, ICollidesWith<DeathZone>, ICollidesWith<DeadlyParticle>, ICollidesWith<CameraZone>, ICollidesWith<CutsceneTrigger>
{
    [Serializable]
    public class PlayerModules
    {
        public PlayerAnimator anim;
        public PlayerFXController fx;
        public SceneStart sceneStart;
    }

    [Serializable]
    public class PlayerRefs
    {
        public BossfightController boss;
        public SpriteAnimController replacement;
    }

    public class AssistState
    {
        public bool ShowMesh;
        public bool ShowPromptMesh;
    }

    public PlayerModules Modules = new PlayerModules();

    public PlayerRefs Refs = new PlayerRefs();

    public AssistState assistState = new AssistState();

    public bool ending;

    public bool facingRight;

    public int framesInLevel;

    public InputManager Input => MasterController.GetInput();

    public Checkpoint Checkpoint { get; set; }

    public bool CheckpointResetAvailable { get; set; }

    public bool Killed { get; private set; }

    public bool Hidden { get; set; }

    public Coord Dimensions => Hitbox.Bounds.Dimensions;

    public bool Cloaking { get; private set; }

    public int CloakCount { get; private set; }

    public bool CloakHidden { get; set; }

    public bool IsDashing { get; private set; }

    public bool IsLedgeClimbing { get; private set; }

    public int SurfaceStick { get; private set; }

    public string TimeInLevel => Utils.FormatFrameTime(framesInLevel);

    public void TogglePlayerLock(bool locked)
    {
        Input.ToggleMovementLocked(locked);
    }

    public void SaveCheckpoint(Checkpoint checkpoint)
    {
        throw new NotImplementedException("Player");
    }

    public void LoadCheckpoint()
    {
        throw new NotImplementedException("Player");
    }

    public void Restart()
    {
        throw new NotImplementedException("Player");
    }

    public void LockPlayer()
    {
        throw new NotImplementedException("Player");
    }

    public void TogglePlayerSprites(bool show)
    {
        throw new NotImplementedException("Player");
    }

    public void Teleport(Coord pos, Coord? velocity = null, bool snapCamera = false, float plantDown = 0)
    {
        throw new NotImplementedException("Player");
    }

    public Coord MaxSpeed(Vector surface)
    {
        throw new NotImplementedException("Player");
    }

    public Coord GetStartPos()
    {
        throw new NotImplementedException("Player");
    }

    public void CollisionAction(DeathZone other)
    {
        throw new NotImplementedException("Player");
    }

    public void CollisionAction(DeadlyParticle other)
    {
        throw new NotImplementedException("Player");
    }

    public void CollisionAction(CameraZone other)
    {
        throw new NotImplementedException("Player");
    }

    public void CollisionAction(CutsceneTrigger other)
    {
        throw new NotImplementedException("Player");
    }
}
