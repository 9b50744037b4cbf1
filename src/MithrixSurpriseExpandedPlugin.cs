/*
 * Announces Mithrix in chat on the server when his sky-spawn state begins outside the scene named
 * moon2, then posts a random taunt every eight seconds until his sky-leap death state begins.
 * Awake installs a run-start reset and two state hooks. The hooks share the isMithrixSurprisingUs
 * flag, which the taunt coroutine polls. On death the plugin sends a farewell line and, one second
 * later, drops one pearl droplet per participating player in a ring. Clients only run the original
 * state code.
 */
using BepInEx;
using BepInEx.Configuration;
using RoR2;
using RoR2.Networking;
using RoR2.Skills;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

using EntityStates.BrotherMonster;

namespace FensaNia
{
    /// <summary>
    /// The GUID combines author and name, giving "Valmeren.MithrixSurpriseExpanded".
    /// </summary>
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    public class MithrixSurpriseExpandedPlugin : BaseUnityPlugin
    {
        public const string PluginAuthor = "Valmeren";
        public const string PluginName = "MithrixSurpriseExpanded";
        public const string PluginGUID = PluginAuthor + "." + PluginName;
        public const string PluginVersion = "1.0.0";

        /// <summary>
        /// This is set to -1 in Awake and at run start. The death hook compares it with
        /// Run.instance.stageClearCount, and -1 differs from any nonnegative clear count, so the
        /// farewell path is taken.
        /// </summary>
        public int currentStageGiven;
        /// <summary>
        /// The spawn hook sets this to true and the death hook sets it to false. The taunt
        /// coroutine ends once it reads false.
        /// </summary>
        public bool isMithrixSurprisingUs;
        public string[] mithrixPhrasesArrive;
        public string[] mithrixPhrasesTaunt;
        public string[] mithrixPhrasesLeave;

        public void Awake()
        {
            Log.Init(Logger);

            currentStageGiven = -1;
            isMithrixSurprisingUs = false;

            mithrixPhrasesArrive = new string[]
            {
                "YOUR END IS NOW.",
                "RUN, VERMIN.",
                "TOO SLOW.",
                "I FOUND YOU.",
            };
            // These entries are token names, while the arrival and leave entries are literal text.
            // All three arrays feed baseToken the same way.
            mithrixPhrasesTaunt = new string[]
            {
                "BROTHERHURT_DAMAGEDEALT_1",
                "BROTHERHURT_DAMAGEDEALT_2",
                "BROTHERHURT_DAMAGEDEALT_3",
                "BROTHERHURT_DAMAGEDEALT_4",
                "BROTHERHURT_DAMAGEDEALT_5",
                "BROTHERHURT_DAMAGEDEALT_6",
                "BROTHERHURT_DAMAGEDEALT_7",
                "BROTHERHURT_DAMAGEDEALT_8",
                "BROTHERHURT_DAMAGEDEALT_9",
                "BROTHERHURT_DAMAGEDEALT_10",
            };
            mithrixPhrasesLeave = new string[]
            {
                "BE GONE, VERMIN.",
                "INSIGNIFICANT - AND POINTLESS.",
            };


            // Each handler calls orig, so the game's own state entry still runs.
            Run.onRunStartGlobal += OnRunStart;
            On.EntityStates.BrotherMonster.SkySpawnState.OnEnter += OnMithrixSpawn;
            On.EntityStates.BrotherMonster.SkyLeapDeathState.OnEnter += OnMithrixDeath;
        }

        private void OnRunStart(Run run)
        {
            // Clears the flag left over from a previous run, so a still-running taunt coroutine
            // stops at its next check.
            currentStageGiven = -1;
            isMithrixSurprisingUs = false;
        }

        void SendMithrixArrivalInChat()
        {
            // The integer Random.Range excludes its upper bound, so four phrases give indices 0 to
            // 3. The length check stops an empty array from being indexed.
            if (mithrixPhrasesArrive.Length != 0)
            {
                Chat.SendBroadcastChat(new Chat.NpcChatMessage
                {
                    formatStringToken = "BROTHER_DIALOGUE_FORMAT",
                    baseToken = mithrixPhrasesArrive[UnityEngine.Random.Range(0, mithrixPhrasesArrive.Length)],
                    sender = null
                });
            }
        }

        void SendMithrixDefeatInChat()
        {
            if (mithrixPhrasesLeave.Length != 0)
            {
                Chat.SendBroadcastChat(new Chat.NpcChatMessage
                {
                    formatStringToken = "BROTHER_DIALOGUE_FORMAT",
                    baseToken = mithrixPhrasesLeave[UnityEngine.Random.Range(0, mithrixPhrasesLeave.Length)],
                    sender = null
                });
            }
        }

        void SendMithrixTauntInChat()
        {
            if (mithrixPhrasesTaunt.Length != 0)
            {
                Chat.SendBroadcastChat(new Chat.NpcChatMessage
                {
                    formatStringToken = "BROTHER_DIALOGUE_FORMAT",
                    baseToken = mithrixPhrasesTaunt[UnityEngine.Random.Range(0, mithrixPhrasesTaunt.Length)],
                    sender = null
                });
            }
        }

        /// <summary>
        /// The coroutine waits first, so the first taunt comes eight seconds after arrival. It
        /// rechecks the flag after each wait, so a death during the wait suppresses that taunt.
        /// </summary>
        IEnumerator MithrixKeepDoingRandomTaunts()
        {
            while (isMithrixSurprisingUs)
            {
                yield return new WaitForSeconds(8.0f);

                if (!isMithrixSurprisingUs)
                {
                    yield break;
                }
                else
                {
                    SendMithrixTauntInChat();
                }
            }
        }

        void OnMithrixSpawn(On.EntityStates.BrotherMonster.SkySpawnState.orig_OnEnter orig, SkySpawnState self)
        {
            // Only the server sets state and broadcasts. Clients just call orig.
            if (NetworkServer.active)
            {
                if (SceneManager.GetActiveScene().name != "moon2")
                {
                    isMithrixSurprisingUs = true;
                    SendMithrixArrivalInChat();
                    StartCoroutine(MithrixKeepDoingRandomTaunts());
                }

                // The announcement is sent before orig runs.
                orig(self);
            }
            else
            {
                orig(self);
            }
        }

        void OnMithrixDeath(On.EntityStates.BrotherMonster.SkyLeapDeathState.orig_OnEnter orig, SkyLeapDeathState self)
        {
            if (NetworkServer.active)
            {
                if (currentStageGiven != Run.instance.stageClearCount)
                {
                    if (SceneManager.GetActiveScene().name != "moon2")
                    {
                        isMithrixSurprisingUs = false;
                        SendMithrixDefeatInChat();
                        // footPosition is read before orig runs. Vector3 is a struct, so the
                        // coroutine keeps its own copy.
                        StartCoroutine(MithrixIsSlowlyLeaving(self.characterBody.footPosition));
                    }
                }

                orig(self);
            }
            else
            {
                orig(self);
            }
        }

        IEnumerator MithrixIsSlowlyLeaving(Vector3 pos)
        {
            yield return new WaitForSeconds(1f);

            // One droplet is created for each participating player.
            int numPearls = Run.instance.participatingPlayerCount;
            // For example, four players give 90 degrees, so the droplets leave at quarter turns
            // around the vertical axis.
            float bonusPearlSpreadAngle = 360f / numPearls;
            // The start velocity is 40 up and 5 forward, turned about the up axis by a random
            // whole angle from 0 to 359, so the ring's orientation changes each time.
            Vector3 bonusPearlVelocity = Quaternion.AngleAxis(UnityEngine.Random.Range(0, 360), Vector3.up) * (Vector3.up * 40f + Vector3.forward * 5f);
            Quaternion bonusPearlAngleTurn = Quaternion.AngleAxis(bonusPearlSpreadAngle, Vector3.up);
            for (int i = 0; i < numPearls; i++)
            {
                PickupDropletController.CreatePickupDroplet(new UniquePickup(PickupCatalog.FindPickupIndex(RoR2Content.Items.ShinyPearl.itemIndex)), pos + new Vector3(0, 3f, 0), bonusPearlVelocity, false);
                // Rotating after each drop sends droplet i in the start direction turned by i
                // times the spread angle.
                bonusPearlVelocity = bonusPearlAngleTurn * bonusPearlVelocity;
            }
        }

    }
}
