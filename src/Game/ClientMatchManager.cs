/*
 * Runs the client side of a networked match. The opponent peer drives the play steps, sends the
 * round count, reports its device direction and announces each round's outcome. This side sends
 * its own device direction, taps and shots back as messages. Messages from any peer other than
 * _opponent are logged and dropped. Outcome steps are counted so that a disconnect after the last
 * round can go to the end-game screen instead of the base handling.
 */
using Networking;
using UnityEngine;

namespace Game
{
    public class ClientMatchManager : MatchManager
    {
        /// <summary>
        /// Counts how many times the step has reached Outcome since Start, and is compared with
        /// _totalRounds on disconnect.
        /// </summary>
        private int _currentCount;
        /// <summary>
        /// Set only by a "round_count" message and stays 0 until one arrives.
        /// </summary>
        private int _totalRounds;

        public ClientMatchManager(PlayState state, Peer peer) : base(state, peer)
        {

        }

        /// <summary>
        /// Resets the round counter and sends the current direction at once, so the opponent knows
        /// this player's posture before any round begins.
        /// </summary>
        public override void Start()
        {
            base.Start();
            _currentCount = 0;
            _playerDeviceDirection = DeviceDirection.Instance.state;

            SendMessage("device_direction", _playerDeviceDirection.ToString());
        }

        protected override void OnMessage(Peer peer, Message message)
        {
            // Only the opponent may drive this manager.
            if (peer.id != _opponent.id)
            {
                Debug.LogWarning("Invalid message received from " + peer.id);
                return;
            }

            switch (message.action)
            {
                case "round_count":
                    {
                        // int.Parse throws if the body is not an integer.
                        _totalRounds = int.Parse(message.body);
                        break;
                    }

                case "change_state":
                    {
                        // Enum.Parse throws if the body names no PlayManager.Step member.
                        var next = (PlayManager.Step)System.Enum.Parse(typeof(PlayManager.Step), message.body);
                        // Reaching Steady marks a new round, so per-round state resets before the
                        // step moves on.
                        if (next == PlayManager.Step.Steady)
                        {
                            PlayManager.Instance.Reset();
                        }
                        PlayManager.Instance.Transition(next, true);

                        // Start of round
                        if (next == PlayManager.Step.Steady)
                        {
                            // Without direction tracking the player is taken as pointing Down,
                            // which the ready check reads as ready.
                            if (!DeviceDirection.Instance.active)
                            {
                                _playerDeviceDirection = DeviceDirection.State.Down;
                            }

                            CheckPlayerReady();
                            // Sent at every round start, even when the direction hasn't changed.
                            SendMessage("device_direction", _playerDeviceDirection.ToString());
                        }

                        break;
                    }

                case "opponent_device_direction":
                    {
                        _opponentDeviceDirection = (DeviceDirection.State)System.Enum.Parse(typeof(DeviceDirection.State), message.body);
                        if (PlayManager.Instance.onOpponentReady != null)
                        {
                            // The opponent counts as ready only when its reported direction is
                            // Down.
                            PlayManager.Instance.onOpponentReady(_opponentDeviceDirection == DeviceDirection.State.Down);
                        }
                        break;
                    }

                case "outcome":
                    {
                        var scoreManager = ScoreManager.Instance;
                        // "host" scores for the opponent and "client" for this player; any other
                        // body changes no score.
                        switch (message.body)
                        {
                            case "none": scoreManager.NoneScored(); break;
                            case "host": scoreManager.IncrementOpponentScore(1); break;
                            case "client": scoreManager.IncrementPlayerScore(1); break;
                        }
                    
                        break;
                    }

                default:
                    {
                        // Any action not listed above throws.
                        throw new System.NotImplementedException();
                    }
            }
        }

        protected override void OnTap()
        {
            // A plain tap tells the opponent the steady phase was cancelled; the body is empty.
            SendMessage("steady_cancelled", string.Empty);
        }

        protected override void OnQuickTap(float time)
        {
            Debug.Log("Quick tapped (" + time + " seconds)");

            // Without direction tracking the player is assumed to aim Forward, and that direction
            // is sent before "fire" so it reaches the opponent first.
            if (!DeviceDirection.Instance.active)
            {
                _playerDeviceDirection = DeviceDirection.State.Forward;
                SendMessage("device_direction", _playerDeviceDirection.ToString());
            }
            
            SendMessage("fire", time.ToString());
            // Records the direction at the moment of firing, after any forced Forward above.
            _playerFireDeviceDirection = _playerDeviceDirection;

            if (PlayerAccurateShot())
            {
                _state.bangAudio.Play();
            }
            else
            {
                // On a miss, the device angle relative to forward goes to onShotMissed
                // subscribers, which pick an aim hint from its sign.
                _state.ricochetAudio.Play();
                if (PlayManager.Instance.onShotMissed != null)
                {
                    PlayManager.Instance.onShotMissed(DeviceDirection.Instance.AngleRespectForward());
                }
            }
        }

        protected override void OnStepChange(PlayManager.Step from, PlayManager.Step to)
        {
            switch (to)
            {
                case PlayManager.Step.Outcome:
                    {
                        // Each entry into Outcome counts one round; with 3 rounds, the third
                        // Outcome makes this 3 and a later disconnect ends the game.
                        _currentCount += 1;
                        break;
                    }

                case PlayManager.Step.Finish:
                    {
                        StateManager.Instance.ChangeState(EndGameState.Instance);
                        break;
                    }
            }
        }

        /// <summary>
        /// Each direction change is sent to the opponent and re-checked for local readiness.
        /// </summary>
        protected override void OnDeviceDirectionChange(DeviceDirection.State state)
        {
            _playerDeviceDirection = state;
            SendMessage("device_direction", state.ToString());
            CheckPlayerReady();
        }

        private void CheckPlayerReady()
        {
            // The player counts as ready only when the direction is Down; with no subscribers
            // nothing happens.
            if (PlayManager.Instance.onPlayerReady != null)
            {
                PlayManager.Instance.onPlayerReady(_playerDeviceDirection == DeviceDirection.State.Down);
            }
        }

        protected override void OnDisconnected(Peer peer)
        {
            // A disconnect after all rounds goes to EndGameState unless already there. Any other
            // disconnect, one before the round count came included, uses the base handling.
            if (_totalRounds > 0 && _currentCount == _totalRounds && StateManager.Instance.CurrentState() != EndGameState.Instance)
            {
                StateManager.Instance.ChangeState(EndGameState.Instance);
            }
            else
            {
                base.OnDisconnected(peer);
            }
        }
    }
}
