using BRIBEVEL.Kart.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace BRIBEVEL.Kart.Client.Gameplay
{
    /// <summary>
    /// The kart's look: its body and material, the pilot sat in it, the name tag over it and its
    /// particles. Portals move its body between the track's layers; the kart's colliders keep theirs.
    /// </summary>
    public class KartVisuals : MonoBehaviour, IMultiverseLayerChangeable
    {
        [SerializeField] private GameObject body;
        [SerializeField] private Renderer bodyRenderer;
        [SerializeField] private Transform pilotSeat;

        [SerializeField] private CanvasGroup nameTag;
        [SerializeField] private Text playerName;
        [SerializeField] private Text playerCC;
        /// <summary>
        /// One mark per KartComparison, in its order; only the kart's own is shown.
        /// </summary>
        [SerializeField] private GameObject[] comparisonMarks;

        [SerializeField] private ParticleSystem starParticles;
        /// <summary>
        /// The sparks of the Small, Medium and Big turbo charges, for the drift and the start turbo.
        /// </summary>
        [SerializeField] private ParticleSystem[] turboChargeParticles;
        [SerializeField] private ParticleSystem damageParticles;

        public Transform Pivot;

        private GameObject nameFollowCamera;

        /// <summary>
        /// The camera the name tag turns to face.
        /// </summary>
        public GameObject NameFollowCamera
        {
            set { nameFollowCamera = value; }
        }

        /// <summary>
        /// Set by KartPhysics while the kart does a trick.
        /// </summary>
        public bool Tricking { get; set; }

        public void SetMainMaterial(Material material)
        {
            bodyRenderer.material = material;
        }

        /// <summary>
        /// Seats a copy of the pilot, on the body's layer, and hands its animator and head to
        /// KartAnimations.
        /// </summary>
        public void SetCharacterPilot(GameObject pilotPrefab)
        {
            var pilot = Instantiate(pilotPrefab, pilotSeat, false);
            pilot.SetLayerRecursively(body.layer);

            var animator = pilot.GetComponentInChildren<Animator>();
            GetComponent<KartAnimations>().Init(animator, animator.GetBoneTransform(HumanBodyBones.Head));
        }

        public void SetPlayerName(string name, int cc, KartComparison comparison)
        {
            playerName.text = name;
            playerCC.text = $"{cc}cc";
            for (var i = 0; i < comparisonMarks.Length; i++)
            {
                comparisonMarks[i].SetActive(i == (int)comparison);
            }
        }

        public void SetPlayerNameEnabled(bool enabled)
        {
            nameTag.gameObject.SetActive(enabled);
        }

        public void SetPlayerNameAlpha(float alpha)
        {
            nameTag.alpha = alpha;
        }

        public int GetLayerMask()
        {
            return body.layer;
        }

        public void SetLayerMask(LayerMask layer)
        {
            body.SetLayerRecursively(layer);
        }

        public void PlayStarParticles()
        {
            starParticles.Play();
        }

        public void StopStarParticles()
        {
            starParticles.Stop();
        }

        /// <summary>
        /// Shows the sparks of one charge level and stops the others; None stops them all.
        /// </summary>
        public void PlayStartTurboParticles(KartPhysics.TurboType level)
        {
            var index = level == KartPhysics.TurboType.Small ? 0
                : level == KartPhysics.TurboType.Medium ? 1
                : level == KartPhysics.TurboType.Big ? 2 : -1;

            for (var i = 0; i < turboChargeParticles.Length; i++)
            {
                if (i == index)
                {
                    turboChargeParticles[i].Play();
                }
                else
                {
                    turboChargeParticles[i].Stop();
                }
            }
        }

        public void StopDriftParticles()
        {
            PlayStartTurboParticles(KartPhysics.TurboType.None);
        }

        public void TookDamage(float damage, float attack)
        {
            damageParticles.Play();
        }

        private void LateUpdate()
        {
            if (nameFollowCamera)
            {
                nameTag.transform.rotation = nameFollowCamera.transform.rotation;
            }
        }
    }
}
