/*
 * A skill state that, on the server during OnEnter, picks a point where the aim ray hits within 25
 * units, or else 25 units along the aim. It finds enemies in line of sight within 50 units of that
 * point and spawns a networked tar tether from the point to each one. The tethers tick damage on
 * their targets, reel at a negative speed and start on staggered timers.
 * TarTetherControllerSetAttacker is an empty component added to each tether as a marker. The state
 * ends after a fixed 1 second, whatever the attack speed.
 */
using EntityStates;
using RoR2;
using UnityEngine;
using EntityStates.ClayBoss;
using RoR2.Projectile;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.Networking;

namespace NecroStuff
{
    public class TarTetherControllerSetAttacker : MonoBehaviour
    {

    }
    public class M2 : BaseState
    {
        public static float damageCoefficient = 2f;

        public static float procCoefficient = 1f;

        public static float force = 0f;

        public static float recoil = 0f;

        private List<TarTetherController> tetherControllers;

        /// <summary>
        /// Static, so the most recently chosen point is shared by every M2 instance.
        /// </summary>
        public static Vector3 point;

        private static float d = 7f;

        public static float range = 50f;

        private float duration;

        private bool hasFired;
        public override void OnEnter()
        {
            base.OnEnter();
            // Unlike the other states here, the length is fixed and not divided by attack speed.
            duration = 1f;
            Ray aimRay = base.GetAimRay();
            StartAimMode(aimRay);
            // Fire runs only on the server because the tether objects are spawned through
            // NetworkServer.
            if (NetworkServer.active)
            {
                Fire();
            }
        }
        private void Fire()
        {
             RaycastHit hit = default(RaycastHit);
            // hasFired stops a second call from creating another set of tethers.
            if (hasFired)
                return;
            hasFired = true;
            Util.PlaySound("Roll.dodgeSoundString", base.gameObject);
            // If the 25 unit raycast hits nothing, the point falls back to 25 units along the aim
            // ray, so the point is never more than 25 units from the aim origin.
            if (base.inputBank.GetAimRaycast(25f, out hit))
            {
                point = hit.point;
            }
            else
            {
                point = base.inputBank.GetAimRay().GetPoint(25f);
            }
            // This is a squared break distance: 900 means a tether breaks beyond 30 units.
            float num = 900f;
            List<GameObject> list = new List<GameObject>();
            tetherControllers = new List<TarTetherController>();
            BullseyeSearch val = new BullseyeSearch
            {
                searchOrigin = point,
                maxDistanceFilter = 50,
                teamMaskFilter = TeamMask.GetEnemyTeams(TeamComponent.GetObjectTeam(base.gameObject)),
                sortMode = BullseyeSearch.SortMode.Distance,
                filterByLoS = true,
                searchDirection = Vector3.up
            };
            val.RefreshCandidates();
            // Removes the user from the results, so no tether targets its own owner.
            val.FilterOutGameObject(base.gameObject);
            List<HurtBox> list2 = val.GetResults().ToList();
            // These are the tick interval, the damage coefficient per tick and the mulch distance,
            // in that order.
            float num2 = 0.5f;
            float num3 = 2f;
            float num4 = 1f;
            GameObject original = Resources.Load<GameObject>("Prefabs/NetworkedObjects/TarTether");
            for (int i = 0; i < list2.Count; i++)
            {
                // Tethers attach to the object that owns each hurtbox's health component, not to
                // the hurtbox itself.
                GameObject gameObject = list2[i].healthComponent.gameObject;
                if (gameObject)
                {
                    list.Add(gameObject);
                }
            }

            for (int i = 0; i < list.Count; i++)
            {
                var target = list[i];
                var tetherGameObject = Object.Instantiate(original, point, Quaternion.identity);
                var tetherController = tetherGameObject.GetComponent<TarTetherController>();
                tetherController.gameObject.AddComponent<TarTetherControllerSetAttacker>();
                tetherController.NetworkownerRoot = base.gameObject;
                tetherController.NetworktargetRoot = target;
                tetherController.breakDistanceSqr = num;
                tetherController.damageCoefficientPerTick = num3;
                tetherController.tickInterval = num2;
                // Offsets each tether's timer by 0.1 per index: targets 0, 1 and 2 get 0, 0.1 and
                // 0.2.
                tetherController.tickTimer = i * 0.1f;
                // Squaring num4 gives 1, so the mulch distance is 1 unit.
                tetherController.mulchDistanceSqr = num4 * num4;
                tetherController.mulchDamageScale = Recover.tetherMulchDamageScale;
                tetherController.mulchTickIntervalScale = Recover.tetherMulchTickIntervalScale;
                tetherController.reelSpeed = -5f;
                tetherControllers.Add(tetherController);
                // The tether is spawned only after every field is set, so clients receive the
                // configured tether.
                NetworkServer.Spawn(tetherGameObject);
            }
        }
        public override void OnExit()
        {
            base.OnExit();
        }
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (base.fixedAge >= duration && base.isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }
    }
}
