using System;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The bird and the camera that follows it, as every level holds them, built by Build; and the
    /// effect prefabs that PlayerFXController loads from Resources (FX/...), registered by Register.
    /// The animations are blank placeholder frames, as many per animation as PlayerAnimator steps
    /// through.
    /// </summary>
    public static class PlayerRig
    {
        // Frames of each PlayerAnimator.Anims animation, in the enum's order.
        static readonly int[] Frames = {
            60, 60, 60, 60, 42, 42, 42, 80, 80, 100,    // Idle .. Death
            80, 30, 30, 72, 72, 40, 90, 40, 40, 20,     // Wall .. RunToIdle
            40, 20, 40, 50, 30, 60, 20, 20, 20, 20,     // IdleToRun .. RunToIdleFancy
            20, 20, 20, 20, 60                          // RunToBalance .. Quillsplode
        };

        public static void Register()
        {
            EngineHost.RegisterResource("FX/CloakTrail", BuildCloakTrail);
            foreach (string path in new[] { "FX/FlowParticle", "FX/FlowLand", "FX/DashParticle", "FX/JumpParticle", "DirtDash" })
                EngineHost.RegisterResource(path, () => Particle<FlowTrail>(path));
            foreach (string path in new[] { "FX/BurstParticle", "FX/AntiBurstParticle" })
                EngineHost.RegisterResource(path, () => {
                    GameObject twirl = Particle<FlowTwirl>(path);
                    twirl.GetComponent<FlowTwirl>().vel = 8;
                    return twirl;
                });
        }

        /// <summary>
        /// The Player object at the given place (PlayerPip moves it to the level's entrance) with its
        /// animator on the child Sprite and its modules, all abilities on; and the main camera with
        /// CameraController, ParallaxMover (its orthographic camera is child 0) and the FadeLoader, whose
    /// fade image is Canvas/Fader.
        /// </summary>
        public static Player Build(Vector2 position)
        {
            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<CameraController>();
            Content.Child(camera, "Ortho").AddComponent<Camera>().orthographic = true;
            ParallaxMover parallax = camera.AddComponent<ParallaxMover>();
            parallax.perspectiveLength = 1000;
            parallax.orthoStart = 10;
            parallax.orthoBack = 110;
            // The level's own Canvas with the fade image. With a Canvas in the scene,
            // EditorManager.CheckRequiredObjects clones none to hand to Camera.main, which, while a
            // level loads from the management scene, is still the management camera.
            Image fade = Content.Child(new GameObject("Canvas"), "Fader").AddComponent<Image>();
            fade.color = Color.black;
            Content.Child(camera, "FadeLoader").AddComponent<FadeLoader>().fader = fade;

            GameObject go = new GameObject("Player");
            go.transform.position = position;
            Player player = go.AddComponent<Player>();
            GameObject sprite = Content.Child(go, "Sprite");
            sprite.AddComponent<SpriteRenderer>().sharedMaterial = new Material((Shader)null) { name = "Player" };
            player.Modules.anim = sprite.AddComponent<PlayerAnimator>();
            Sprite blank = new Sprite { name = "Blank" };
            string[] names = Enum.GetNames(typeof(PlayerAnimator.Anims));
            for (int i = 0; i < names.Length; i++)
            {
                AnimationData anim = new AnimationData { name = names[i] };
                for (int f = 0; f < Frames[i]; f++)
                    anim.frames.Add(blank);
                player.Modules.anim.anims.Add(anim);
            }
            player.Modules.fx = go.AddComponent<PlayerFXController>();
            player.Modules.sceneStart = go.AddComponent<SceneStart>();
            player.Modules.sceneStart.p_canWind = true;
            player.Modules.sceneStart.p_canCloak = true;
            return player;
        }

        static UnityEngine.Object BuildCloakTrail()
        {
            GameObject trail = new GameObject("CloakTrail");
            trail.AddComponent<CloakTrail>();
            Content.Child(trail, "Ribbon").AddComponent<LineRenderer>();
            return trail;
        }

        /// <summary>A flow particle: it slows down and goes once it is slow.</summary>
        static GameObject Particle<T>(string path) where T : Component
        {
            GameObject particle = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
            ParticleVelocity velocity = particle.AddComponent<ParticleVelocity>();
            velocity.damp = 0.9f;
            velocity.destroyThreshold = 1;
            particle.AddComponent<T>();
            return particle;
        }
    }
}
