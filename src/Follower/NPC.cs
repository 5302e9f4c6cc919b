/*
 * Drives a computer-controlled Player: Awake builds a state machine whose graph depends on the
 * game mode, Start tunes detection and speed by difficulty, and Update runs it once the game has
 * started. InitialStart must run first, after TargetSpawnPosition is set; it plans a path to the
 * spawn point, and GoTo steers there until the spawn is reached or the player gains a follower.
 * After that, each frame runs the current state's Act and Reason, then Collide and Detect. GetPath
 * picks a destination and either plans a NavMesh route or sets up direct steering. The path,
 * pathIndex and canFindingPath fields link planning to steering.
 */
using UnityEngine;
using UnityEngine.AI;

using Five;

namespace Follower
{
	public class NPC : MonoBehaviour
	{
		/// <summary>
		/// Gate for GetPath: cleared while a long route or direct destination is being followed,
		/// and set again by EnablePathCalculation when the route ends or the NPC stalls.
		/// </summary>
		private bool canFindingPath = true;
		private FSMSystem fsm;
		
		/// <summary>
		/// Copy of the state machine's current state, refreshed at the start of each Detect;
		/// GetPath reads it to choose the runaway handling.
		/// </summary>
		public StateID state;
		
		private Player playerInstance;
		private FollowerComponent nearbyMagnet;
		private Vector3 destinationPosition;
		private NavMeshPath path;
		/// <summary>
		/// Index of the NavMesh corner being steered toward; GetPath refuses to replan while it is
		/// below the last corner.
		/// </summary>
		private int pathIndex;
		
		/// <summary>
		/// Fixed buffer for OverlapSphereNonAlloc, sized colliderDetectionAmount in Awake; any hits
		/// past its length are not reported.
		/// </summary>
		private Collider[] magnetColliders;
		private Collider[] boundaryColliders;

		[SerializeField]
		protected float randomPathRadius = 50f;
		
		[SerializeField]
		private float detectionRadius = 10f;
		
		/// <summary>
		/// Seconds between detection scans; Start overwrites it by difficulty.
		/// </summary>
		private float detectionTimer = .15f;
		
		private float velocityModifier = 1f;
		/// <summary>
		/// Redrawn on each GetPath call and multiplied with turningRateScale, which comes from
		/// remote config, to set the rotation lerp rate in GoTo.
		/// </summary>
		private float turningRateModifier = 1f;
		private float turningRateScale = 1f;

		#region Pause

		protected float startDelay = 0;

		protected float timerSinceGameNotStarted = 0;

        protected float timerSinceGameStarted = 0;

		#endregion

		/// <summary>
		/// Added to the player's current radius every Update to give detectionRadius.
		/// </summary>
		private float detectionRadiusModifier;
		private float detectionTimerCounter;
		
		private int playerPreviousLevel;
		
		private Vector3 targetSpawnPosition;
		
		private bool isDoneTargetSpawnPosition;
		private bool isCalculatedPathTargetSpawnPosition;

		//collision
		[SerializeField]
		protected float collisionTimer = 0.25f;

		/// <summary>
		/// Grows while the NPC barely moves; Collide forces a replan once it exceeds
		/// collisionTimer.
		/// </summary>
		protected float collisionTimerCounter = 0;

		[SerializeField]
		private int colliderDetectionAmount = 50;
		[SerializeField]
		private int boundaryDetectionAmount = 1;
		/// <summary>
		/// Count of border colliders within 5 units at the last scan; direct steering is only
		/// chosen when this is zero.
		/// </summary>
		private int boundaryAmount;

		/// <summary>
		/// Chooses which GoTo branch runs: NavMesh corner following or straight steering to
		/// destinationPosition.
		/// </summary>
		private bool usingNavMesh;

		[SerializeField]
		protected float lastPositionCheckDelay = 2;
		protected float lastPositionCheckStartTimer = 0;
		protected float runawayTimer = 0;
		
		#region Dynamic Difficulty

		private Difficulty difficulty;
		private Vector3 lastPosition;

		#endregion

		#region Bush

		private int mask;
		private int maskBoundary;
		/// <summary>
		/// Per-follower layer backups, indexed by position in the follower list and sized in Start.
		/// </summary>
		private int[] savedFollowerLayers;
		private int savedPlayerLayer;

		#endregion

		public Player PlayerInstance => playerInstance;

		/// <summary>
		/// Reading this property can clear the cached target: it drops a follower already led by
		/// this player, and one whose leader has no followers. Standalone followers are kept.
		/// </summary>
		public FollowerComponent NearbyMagnet
		{
			get
			{
				if (nearbyMagnet != null)
				{
					if (nearbyMagnet.currentLeader == playerInstance)
					{
						nearbyMagnet = null;
					}
					else if (nearbyMagnet.currentLeader != null)
					{
						if (nearbyMagnet.currentLeader.FollowersCount == 0)
						{
							nearbyMagnet = null;
						}
					}
				}

				return nearbyMagnet;
			}
		}

		/// <summary>
		/// Moving pathIndex to the last corner makes the GetPath guard pass. With 4 corners,
		/// pathIndex becomes 3, and 3 &lt; 3 is false, so the next call replans.
		/// </summary>
		public void EnablePathCalculation()
		{
			pathIndex = path.corners.Length - 1;
			canFindingPath = true;
		}

		public void DisablePathCalculation()
		{
			canFindingPath = false;
		}
		
		public Collider[] MagnetColliders => magnetColliders;

		public Vector3 TargetSpawnPosition 
		{
			set 
			{
				targetSpawnPosition = value;
			} 
		}

		#region Dynamic Difficulty

		public Difficulty Difficulty 
		{ 
			get 
			{ 
				return difficulty; 
			} 
			set 
			{ 
				difficulty = value;
			} 
		}

		private string mapSceneName;

		#endregion

		public void SetTransition(Transition t)
        {
            fsm.PerformTransition(t);
		}

		/// <summary>
		/// Picks a destination and a steering mode. With no argument, the destination is random or
		/// the human player's position; with an argument, it is that point, adjusted when running
		/// away. Unless the guard returns early, pathIndex is reset and the stored path is cleared
		/// first.
		/// </summary>
		public void GetPath(Vector3? destinationPosition = null)
		{
			if (!canFindingPath || pathIndex < path.corners.Length - 1)
			{
				return;
			}

			pathIndex = 0;
			Vector3 destination = Vector3.zero;

			path.ClearCorners();

			// The integer overload of Random.Range excludes its upper bound, so the modifier is
			// 3–4 on Easy, 4–6 on Normal and 5–8 on Hard.
			switch (difficulty)
			{
				case Difficulty.Easy:
					turningRateModifier = UnityEngine.Random.Range(3,5);
					break;
				case Difficulty.Normal:
					turningRateModifier = UnityEngine.Random.Range(4,7); 
					break;
				case Difficulty.Hard:
					turningRateModifier = UnityEngine.Random.Range(5,9);
					break;
				default:
					break;
			}

			if (destinationPosition == null)
			{
				// A roll under 90 sends the NPC to a random point; otherwise it heads for the
				// human player. A higher-level NPC rolls higher: for NPC level 3 against player
				// level 1 after 30 s, it gets 20*2 + 30/2 = 55 added before the difficulty bonus.
				int ran = UnityEngine.Random.Range(0, 100);

				if (GameController.Instance.CurrentPlayer.CurrentLevel > 0 && playerInstance.CurrentLevel > GameController.Instance.CurrentPlayer.CurrentLevel)
				{					
					ran += 20 * (playerInstance.CurrentLevel - GameController.Instance.CurrentPlayer.CurrentLevel) + (int)timerSinceGameStarted/2;
				}

				switch (difficulty)
				{
					case Difficulty.Easy:
						ran += 25;
						break;
					case Difficulty.Normal:
						ran += 10;
						break;
					case Difficulty.Hard:
						ran += 0;
						break;
				}

				if (ran < 90)
				{
					// The random point lies in a square of half-width randomPathRadius centred on
					// the world origin, not on the NPC, at height 0.
					var ranx = UnityEngine.Random.Range(-randomPathRadius, randomPathRadius);
					var ranz = UnityEngine.Random.Range(-randomPathRadius, randomPathRadius);

					destination = new Vector3(ranx, 0, ranz);
				}
				else
				{
					var maximum = 10f;

					#region New

					var ranx = UnityEngine.Random.Range(-maximum, maximum);
					var ranz = UnityEngine.Random.Range(-maximum, maximum);

					Vector3 playerPosition = Vector3.zero;

					if(GameController.Instance != null) 
						playerPosition = GameController.Instance.CurrentPlayer.transform.position;

					destination = new Vector3(playerPosition.x, 0, playerPosition.z);

					#endregion
				}
			}
			else 
			{
				switch (state)
				{
					case StateID.Runaway:

						// On the Level2 scene, LevelController picks the reachable point.
						// Elsewhere, a ray cast toward the target that first hits an object named
						// "Borders" swaps the target for a point on one world axis: direction
						// (8,0,3) gives 64 > 9, so the target becomes (0,0,8).
						if (mapSceneName == "Level2")
						{
							destination = destinationPosition.Value;
							destination = LevelController.Instance.AvailablePath(destination, transform.position);
						}
						else
						{
							destination = destinationPosition.Value;
							Vector3 direction = destinationPosition.Value - transform.position;
							Ray ray = new Ray(transform.position, direction);
							RaycastHit hit;
							if (Physics.Raycast(ray, out hit) && hit.transform.gameObject.name == "Borders")
							{
								if (direction.x * direction.x > direction.z * direction.z)
								{
									destination = Vector3.forward * direction.x;
								}
								else
								{
									destination = Vector3.right * direction.z;
								}
							}
						}

						break;
					default:
						destination = destinationPosition.Value;
						break;
				}
			}

			// With more than 15 followers and no border nearby, the NPC steers straight at the
			// destination, and replanning stays off until GoTo arrives.
			if (playerInstance.FollowersCount > 15 && boundaryAmount <= 0)
			{
				usingNavMesh = false;
				this.destinationPosition = destination;
				DisablePathCalculation();
			}
			else 
			{
				usingNavMesh = true;
				NavMesh.CalculatePath(transform.position, destination, NavMesh.AllAreas, path);
				// Corner 0 is the start position, so steering begins at corner 1.
				pathIndex = 1;

				int count = path.corners.Length;

				if (count > 0)
				{
					var distance = (path.corners[count - 1] - path.corners[0]).sqrMagnitude;

					// Routes longer than 2 units (squared distance above 4) lock replanning until
					// GoTo walks them. Shorter ones leave it open, so the next call plans again.
					if (distance > 2 * 2)
					{
						DisablePathCalculation();
					}
				}
			}
		}

		public NavMeshPath Path { get => path; set => path = value; }
		public int PathIndex { get => pathIndex; set => pathIndex = value; }

		/// <summary>
		/// Other game modes leave fsm unassigned. The two masks limit detection to movable objects
		/// and borders.
		/// </summary>
		private void Awake()
		{
			mask = LayerMask.GetMask("Movable", "OutsideScreen");
			maskBoundary = LayerMask.GetMask("Border");

			playerInstance = GetComponent<Player>();

			magnetColliders = new Collider[colliderDetectionAmount];
			boundaryColliders = new Collider[boundaryDetectionAmount];

			path = new NavMeshPath();

			detectionTimerCounter = detectionTimer;

			switch (GameController.gameMode)
            {
                case GameController.GameMode.Classic:
                    FSMClassic();
                    break;
                case GameController.GameMode.Stay:
                    FSMStay();
					
					break;
				default:
                    break;
            }

			turningRateScale = RemoteVars.Get<float>("ai_turn_rate", "scale");
			mapSceneName = SecurePrefs.GetString("user_map_scene_name");
		}

		/// <summary>
		/// Classic graph: a weak or standalone sighting leads to Chase, and a strong enemy leads to
		/// Runaway. Losing the follower returns Chase and Runaway to Patrol.
		/// </summary>
		private void FSMClassic()
		{
			PatrolState patrol = new PatrolState();
			patrol.AddTransition(Transition.SawFollowerEnemyWeak, StateID.Chase);
			patrol.AddTransition(Transition.SawFollowerStandalone, StateID.Chase);
			patrol.AddTransition(Transition.SawFollowerEnemyStrong, StateID.Runaway);

			ChaseState chase = new ChaseState();
			chase.AddTransition(Transition.SawFollowerEnemyStrong, StateID.Runaway);
			chase.AddTransition(Transition.LostFollower, StateID.Patrol);

			RunawayState runaway = new RunawayState();
			runaway.AddTransition(Transition.SawFollowerEnemyWeak, StateID.Chase);
			runaway.AddTransition(Transition.SawFollowerStandalone, StateID.Chase);
			runaway.AddTransition(Transition.LostFollower, StateID.Patrol);

			fsm = new FSMSystem();
			fsm.AddState(patrol);
			fsm.AddState(chase);
			fsm.AddState(runaway);
		}
		/// <summary>
		/// Stay graph has no Runaway state: even a strong enemy is chased.
		/// </summary>
		private void FSMStay()
		{
			PatrolState patrol = new PatrolState();
			patrol.AddTransition(Transition.SawFollowerEnemyWeak, StateID.Chase);
			patrol.AddTransition(Transition.SawFollowerStandalone, StateID.Chase);
			patrol.AddTransition(Transition.SawFollowerEnemyStrong, StateID.Chase);

			ChaseState chase = new ChaseState();
			chase.AddTransition(Transition.LostFollower, StateID.Patrol);
			chase.AddTransition(Transition.SawFollowerEnemyStrong, StateID.Chase);

			fsm = new FSMSystem();
			fsm.AddState(patrol);
			fsm.AddState(chase);
		}

		/// <summary>
		/// Difficulty must be assigned before Start runs. On Hard, the NPC scans every 0.05 s with
		/// its radius extended by 20 and moves at 1.125 speed; on Easy, every 2 s, +2.5 and 0.75.
		/// </summary>
		private void Start()
		{
			switch (this.difficulty)
			{
				case Difficulty.Easy:
					this.detectionRadiusModifier = 2.5f;
                	this.detectionTimer = 2f;
					this.velocityModifier = 0.750f;
					break;
				case Difficulty.Normal:
					this.detectionRadiusModifier = 10f;
                	this.detectionTimer = .25f;
					this.velocityModifier = 1f;
					break;
				case Difficulty.Hard:
					this.detectionRadiusModifier = 20f;
					this.detectionTimer = .05f;
					this.velocityModifier = 1.125f;
					break;
				default:
					break;
			}
				
			// Sized to the game's follower total, because DisableRaycastFollowers stores one layer
			// per follower list entry.
			savedFollowerLayers = new int[GameController.Instance.TotalFollowers];
		}

		private void Update()
		{
			detectionTimerCounter += Time.deltaTime;

			detectionRadius = playerInstance.CurrentRadius + detectionRadiusModifier;

			// A target that leaves the detection radius is dropped at once, unless the condition
			// is TargetPlayerFollowerMore. In that case runawayTimer keeps it for about 2 more
			// seconds before letting go.
			if(nearbyMagnet != null)
			{
				float distance = (nearbyMagnet.transform.position - transform.position).sqrMagnitude;
				if (distance > detectionRadius * detectionRadius)
				{
					if(this.GetCondition() != Condition.TargetPlayerFollowerMore)
					{
						nearbyMagnet = null;
						runawayTimer = 0;
					}
					else if (runawayTimer < 2)
					{
						runawayTimer += Time.deltaTime;
					}
					else
					{
						nearbyMagnet = null;
						runawayTimer = 0;
					}
				}
			}

			// Draws the detection circle with 0.1-radian segments using Debug.DrawLine, so it
			// appears only in the editor's Scene view.
			float theta = 0f;
			var x = detectionRadius * Mathf.Cos(theta);
			var y = detectionRadius * Mathf.Sin(theta);

			Vector3 pos = transform.position + new Vector3(x, 0, y);
			Vector3 startPos = pos;

			for (theta = 0.1f; theta < Mathf.PI * 2; theta += 0.1f)
			{
				x = detectionRadius * Mathf.Cos(theta);
				y = detectionRadius * Mathf.Sin(theta);

				var newpos = transform.position + new Vector3(x, 0, y);
				Debug.DrawLine(pos, newpos);
				pos = newpos;
			}

			Debug.DrawLine(pos, startPos);

			#region Timer

			timerSinceGameNotStarted += Time.deltaTime;

			if (GameController.Instance.GameStarted)
			{
				timerSinceGameStarted += Time.deltaTime;

				if(isCalculatedPathTargetSpawnPosition)
				{
					if (isDoneTargetSpawnPosition)
					{
                    	fsm.CurrentState.Act(this);
						fsm.CurrentState.Reason(this);
                    	Collide();
						Detect();
					}
					else 
					{
						// The spawn phase ends early once the player owns any follower. The
						// arrival threshold is the player's current radius.
						if (this.playerInstance.FollowersCount > 0)
						{
							this.isDoneTargetSpawnPosition = true;
						}
						GoTo(this.playerInstance.CurrentRadius);
					}
					
				}
			}

			#endregion

		}

		/// <summary>
		/// Needs TargetSpawnPosition set beforehand. Enabling calculation first lets GetPath pass
		/// its guard even if a route was still in progress.
		/// </summary>
		public void InitialStart()
		{
			isDoneTargetSpawnPosition = false;

			EnablePathCalculation();
			GetPath(this.targetSpawnPosition);

			isCalculatedPathTargetSpawnPosition = true;
		}

		//identify all gameobject within radius and reassign new target
		public void Detect()
		{
			this.state = this.fsm.CurrentState.ID;

			// Every lastPositionCheckDelay seconds, the position is saved for Collide to measure
			// progress against.
			if (Time.time > lastPositionCheckStartTimer + lastPositionCheckDelay)
			{
				if (this.playerPreviousLevel != playerInstance.CurrentLevel)
				{
					this.playerPreviousLevel = playerInstance.CurrentLevel;

				}
				lastPosition = transform.position;
				lastPositionCheckStartTimer = Time.time;
			}

			if (detectionTimerCounter >= detectionTimer)
			{
				// Subtracting rather than zeroing keeps the scan cadence steady when a frame
				// overshoots the interval.
				detectionTimerCounter -= detectionTimer;

				// Moving this player and its followers to the Ignore Raycast layer puts them
				// outside the query mask, so the scan skips them. Their layers are restored right
				// after.
				DisableRaycastFollowers(this.playerInstance);
				int count = Physics.OverlapSphereNonAlloc(transform.position, this.detectionRadius, this.magnetColliders, this.mask);
				EnableRaycastFollower(this.playerInstance);

				#region Boundary

				this.boundaryAmount = Physics.OverlapSphereNonAlloc(transform.position, 5f, this.boundaryColliders, this.maskBoundary);

				#endregion

				if (count > 0)
				{
					float closestDistance = float.MaxValue;
					int closestIndex = int.MaxValue;

					for (int i = 0; i < count; i++)
					{
						FollowerComponent followerComp =
							this.magnetColliders[i].GetComponent<FollowerComponent>();

						Player currentLeaderDetection;
						if (followerComp != null)
						{
							currentLeaderDetection = followerComp.currentLeader;
						}
						else
						{
							DetectionComponent detectionComp = this.magnetColliders[i].GetComponent<DetectionComponent>();
							currentLeaderDetection = detectionComp.currentLeader;
						}

						// Objects led by another leader are skipped if either side has no
						// followers or both leaders share a level. Unled objects are always
						// candidates.
						if (currentLeaderDetection != this.playerInstance)
						{
							if (currentLeaderDetection != null)
							{
								if (this.playerInstance.FollowersCount == 0)
                                {
                                    continue;
                                }

								if (currentLeaderDetection.FollowersCount == 0)
								{
									continue;
								}

								if (currentLeaderDetection.CurrentLevel == this.playerInstance.CurrentLevel)
								{
									continue;
								}
							}

							float distance = (this.magnetColliders[i].transform.position - transform.position).sqrMagnitude;

							//prevent lower levels collided with higher level characters
							if (currentLeaderDetection != null)
							{
								if (currentLeaderDetection.CurrentLevel < this.playerInstance.CurrentLevel)
								{
									// Integer arithmetic: with 20 own followers,
									// 20/(10*(10+50)/100) = 20/6 = 3. A lower-level leader with
									// fewer than 3 followers is skipped; the rest have their
									// distance cut to an eighth so they are favoured. The divisor
									// is at least 5.
									var tooFewFollowers = currentLeaderDetection.FollowersCount < PlayerInstance.FollowersCount / (10 * (PlayerInstance.FollowersCount / 2 + 50) / 100);

									if (!tooFewFollowers)
									{
										distance /= 8f;
									}
									else
                                    {
                                        continue;
                                    }
								}
							}

							if (closestDistance > distance)
							{
								closestDistance = distance;

								closestIndex = i;
							}
						}
					}

					if (closestIndex < int.MaxValue)
					{
						// If the closest collider carries only a DetectionComponent, GetComponent
						// yields null and the target is cleared.
						this.nearbyMagnet = this.magnetColliders[closestIndex].GetComponent<FollowerComponent>();
					}
				}
			}
		}

		/// <summary>
		/// Sums the lengths of the NavMesh path's corner-to-corner segments. Returns 0 when there
		/// are fewer than two corners, for example when no path is found.
		/// </summary>
		public float GetDistance(Vector3 targetPosition)
		{
			NavMeshPath navMeshPath = new NavMeshPath();
			float distance = 0f;

			NavMesh.CalculatePath(transform.position, targetPosition, NavMesh.AllAreas, navMeshPath);

			if (navMeshPath.corners.Length < 2)
				return 0f;

			Vector3 previousCorner = navMeshPath.corners[0];

			for(int i = 1; i < navMeshPath.corners.Length; i++)
            {
                Vector3 nextCorner = navMeshPath.corners[i];
                distance += (previousCorner - nextCorner).magnitude;
                previousCorner = nextCorner;
            }

			return distance;
		}

		/// <summary>
		/// magnitudeTreshold is compared with the distance in the direct mode but with the
		/// squared distance on the NavMesh corners.
		/// </summary>
		public void GoTo(float magnitudeTreshold)
		{
			if (!usingNavMesh)
			{
				if (!isDoneTargetSpawnPosition)
				{
					isDoneTargetSpawnPosition = true;
					EnablePathCalculation();
				}
				else
				{
					Vector3 velocity = Vector3.zero;
					Quaternion targetQuat = Quaternion.identity;

					var distance = (destinationPosition - transform.position).sqrMagnitude;
					// Direct mode uses the plain distance: a threshold of 3 means arrival within 3
					// units.
					if (distance < magnitudeTreshold * magnitudeTreshold)
					{
						EnablePathCalculation();
					}
					else
					{
						velocity = (destinationPosition - transform.position).normalized;

						float angle = Mathf.Atan2(velocity.x, velocity.z) * Mathf.Rad2Deg;

						Vector3 forward = PlayerInstance.Transform.forward.normalized;
						targetQuat = Quaternion.Euler(0f, angle, 0f);

						// Rotation eases toward the heading while movement uses the current
						// forward, so the NPC curves toward the target instead of snapping.
						PlayerInstance.Transform.rotation = Quaternion.Lerp(PlayerInstance.Transform.rotation, targetQuat,
							Time.deltaTime * turningRateModifier * turningRateScale);

						PlayerInstance.Move(forward * velocityModifier);
					}
				}
			}
			else if (path.status == NavMeshPathStatus.PathComplete)
			{
				Vector3 velocity = Vector3.zero;
				Quaternion targetQuat = Quaternion.identity;

				//Calc the corner
				if (Path.corners.Length > 0 && pathIndex < Path.corners.Length)
				{
					var distance = (Path.corners[PathIndex] - transform.position).sqrMagnitude;

					// NavMesh mode uses the squared distance: a threshold of 4 means a corner
					// counts as reached within 2 units.
					if (distance < magnitudeTreshold)
					{
                    	pathIndex++;

						// Passing the last corner finishes any spawn run and reopens GetPath.
						if (pathIndex == Path.corners.Length)
						{
							if (!isDoneTargetSpawnPosition)
							{
								isDoneTargetSpawnPosition = true;
							}

							EnablePathCalculation();
							return;
						}
					}

					velocity = (Path.corners[PathIndex] - transform.position).normalized;
					
					float angle = Mathf.Atan2(velocity.x, velocity.z) * Mathf.Rad2Deg;

					Vector3 forward = PlayerInstance.Transform.forward.normalized;
					targetQuat = Quaternion.Euler(0f, angle, 0f);

					PlayerInstance.Transform.rotation = Quaternion.Lerp(PlayerInstance.Transform.rotation, targetQuat,
						Time.deltaTime * turningRateModifier * turningRateScale);

					PlayerInstance.Move(forward * velocityModifier);
				}
			}
		}
		
		/// <summary>
		/// Compares against the position Detect last saved. Moving less than about 1.41 units
		/// (squared 2) keeps the counter growing, and past collisionTimer it re-enables GetPath so
		/// a stuck NPC picks a new route.
		/// </summary>
		public void Collide()
		{
			float distance = (transform.position - lastPosition).sqrMagnitude;

			if (distance < 2f)
            {
                collisionTimerCounter += Time.deltaTime;
            }
            else
            {
                collisionTimerCounter = 0;
            }

            if (collisionTimerCounter > collisionTimer)
            {
                EnablePathCalculation();
                collisionTimerCounter = 0;
            }
		}

		#region Bush

		/// <summary>
		/// Must be paired with EnableRaycastFollower on the same player, with the follower list
		/// unchanged between the calls, so the saved layers line up by index.
		/// </summary>
		private void DisableRaycastFollowers(Player player)
		{
			savedPlayerLayer = player.gameObject.layer;
			player.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");

			for (var i = 0; i < player.FollowersList.Count; i++)
			{
				savedFollowerLayers[i] = player.FollowersList[i].gameObject.layer;
				player.FollowersList[i].gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
			}
		}

		public void EnableRaycastFollower(Player player)
		{
			player.gameObject.layer = savedPlayerLayer;

			for (var i = 0; i < player.FollowersList.Count; i++)
			{
				player.FollowersList[i].gameObject.layer = savedFollowerLayers[i];
			}
		}

		#endregion
	}
}
