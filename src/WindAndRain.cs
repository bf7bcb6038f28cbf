/*
 * Drives the rain storm from the rain particle count: each frame the count becomes a strength in
 * 0..1 that sets the two wind zones, the camera's StormEffect layers and alpha, the rain and
 * splash material strength, the storm sound volume and how often splash particles are emitted.
 * Start attaches or reuses the StormEffect on the puzzle game camera, or the main camera without
 * one. OnLevelPreparing starts Init, which after half a second caches materials, the player's head
 * and chest bones and the splash planes of every tile; Update does nothing until then. OnLevelEnd
 * stops further splashes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WindAndRain : MonoBehaviour {

	public int maxParticleCount = 240;

	public int minParticleCount = 50;


	public ParticleSystem rain;

	public ParticleSystem splash;
	

	public SoundClip stormAudio;


	public Material stormMaterial;


	public WindAndRain.StormLayer rainLayer;

	public WindAndRain.StormLayer darkLayer;

	public WindAndRain.StormLayer lightLayer;
	

	public AnimationCurve strengthCurve;


	public float minAlpha;

	public float maxAlpha;



	public float minSplashTime;

	public float maxSplashTime;
	

	public WindZone calmWind;

	public WindZone strongWind;



	public float minWindForce;

	public float maxWindForce;
	


	private StormEffect storm;

	private AudioObject stormAudioObject;

	private bool initialized;


	private WindAndRain.SplashPlane[] staticSplashPlanes;

	private WindAndRain.SplashPlane[] dynamicSplashPlanes;
	

	private bool canSplash;

	private float tileRatio;

	private float nextSplashTime;

	private ParticleSystem.EmitParams splashEmit;
	

	private Transform playerHead;

	private Transform playerChest;

	private ParticleSystem.EmitParams playerEmit;
	

	private ParticleSystem.Particle[] rainParticles;

	private int additiveStrengthHash;

	private Material rainMaterial;

	private Material splashMaterial;


	private void Awake() {
		additiveStrengthHash = Shader.PropertyToID("_Strength");

		// One slot is enough because RotateStormRain only reads the first particle.
		rainParticles = new ParticleSystem.Particle[1];
	}

	private void OnDestroy() {
		if (rainMaterial) {
			// Renderer.material hands back a per-renderer instance, so the copies fetched in Init
			// are destroyed here.
			Object.DestroyImmediate(rainMaterial);
		}

		if (splashMaterial) {
			Object.DestroyImmediate(splashMaterial);
		}
	}

	private IEnumerator Start() {
		yield return new WaitForEndOfFrame();


		if (PuzzleManager.instance && PuzzleManager.instance.gameCamera) {
			storm = GetStorm(PuzzleManager.instance.gameCamera.camera);
		} else {
			storm = GetStorm(Camera.main);
		}

		storm.Initialize(stormMaterial);


		// Layers 1 to 3 map to the _Scale, _Speed and _Color property suffixes of the storm
		// material.
		if (storm && storm.enabled) {
			rainLayer.Init(1, storm.material);
			darkLayer.Init(2, storm.material);
			lightLayer.Init(3, storm.material);
		}
	}

	private void OnLevelPreparing() {
		if (!initialized) {
			StartCoroutine(Init());
		}
	}

	private void OnLevelEnd() {
		canSplash = false;
	}

	private IEnumerator Init() {
		yield return new WaitForSeconds(0.5f);

		// Set before the fields below are filled, but the rest of the coroutine runs in the same
		// step, so Update never sees them empty.
		initialized = true;


		rainMaterial = rain.GetComponent<ParticleSystemRenderer>().material;

		splashMaterial = splash.GetComponent<ParticleSystemRenderer>().material;
		

		playerHead = PuzzleEntitiesManager.instance.player.animator.GetBone(HumanBodyBones.Head);

		playerChest = PuzzleEntitiesManager.instance.player.animator.GetBone(HumanBodyBones.Chest);
		

		GetSplashPlanes(out staticSplashPlanes, out dynamicSplashPlanes, out tileRatio);


		nextSplashTime = Time.time;

		canSplash = true;
	}

	private StormEffect GetStorm(Camera camera) {
		StormEffect storm = camera.gameObject.GetComponent<StormEffect>();

		if (!storm) {
			storm = camera.gameObject.AddComponent<StormEffect>();
		}

		return storm;
	}

	private void GetSplashPlanes(out SplashPlane[] staticPlanes, out SplashPlane[] dynamicPlanes, out float tileRatio) {
		List<PuzzleTile> allTiles = PuzzleTilesManager.instance.GetAllTiles();


		List<SplashPlane> staticPlaneList = new List<SplashPlane>();

		List<SplashPlane> dynamicPlaneList = new List<SplashPlane>();
		

		int tileCount = allTiles.Count;
		
		for (int i = 0; i < tileCount; i++) {
			PuzzleTile tile = allTiles[i];


			PuzzleTileType type = tile.data.type;

			// Holes get no splashes but still count toward tileCount.
			if (type == PuzzleTileType.Hole) {
				continue;
			}
            
			// Gate and elevator planes stay in the asset's local space and are transformed on
			// every emission since those tiles move; other planes get the asset transform once
			// here through region.Get.
			bool dynamic = (type == PuzzleTileType.Gate || type == PuzzleTileType.Elevator);


			// A tile's entity, when present, is searched instead of the tile.
			GameObject tileObject = tile.HasEntity() ? tile.assignedEntity.gameObject : tile.gameObject;

			SplashPlane[] tilePlanes = GetSplashPlanesFromObject(tileObject, !dynamic);

			if (tilePlanes != null) {
				if (dynamic) {
					dynamicPlaneList.AddRange(tilePlanes);
				} else {
					staticPlaneList.AddRange(tilePlanes);
				}
			}


			// Items are always treated as dynamic.
			if (tile.HasItem()) {
				tilePlanes = GetSplashPlanesFromObject(tile.assignedItem.gameObject, false);

				if (tilePlanes != null) {
					dynamicPlaneList.AddRange(tilePlanes);
				}
			}
		}


		staticPlanes = staticPlaneList.ToArray();

		dynamicPlanes = dynamicPlaneList.ToArray();
		

		// Share of tiles with rain, capped at 1, e.g. 12 planes over 20 tiles gives 0.6 and 30
		// planes gives 1; no tiles gives 0.
		int rainTilesCount = Mathf.Min(staticPlanes.Length + dynamicPlanes.Length, tileCount);

        tileRatio = (tileCount > 0) ? (float) rainTilesCount / (float) tileCount : 0f;
	}

	private AssetSplashPlane GetAssetSplashPlane(GameObject parent) {
		AssetSplashPlane plane = parent.GetComponent<AssetSplashPlane>();

        // Falls back to children, inactive ones included.
        return plane ? plane : parent.GetComponentInChildren<AssetSplashPlane>(true);
	}

	private SplashPlane[] GetSplashPlanesFromObject(GameObject parent, bool transformed) {
		AssetSplashPlane splashPlane = GetAssetSplashPlane(parent);

		return splashPlane ? GetSplashPlanesFromAsset(splashPlane, transformed) : null;
	}

	private SplashPlane[] GetSplashPlanesFromAsset(AssetSplashPlane asset, bool transformed) {
		SplashPlane[] planes = new SplashPlane[asset.regions.Length];

		for (int i = 0; i < asset.regions.Length; i++) {
			AssetSplashPlane.Region region = asset.regions[i];

			Vector3 min = transformed ? region.Get(region.min, asset.transform) : region.Get(region.min);
			Vector3 max = transformed ? region.Get(region.max, asset.transform) : region.Get(region.max);


			planes[i] = new SplashPlane(asset, min, max);
		}

		return planes;
	}


	private void Update() {
		if (!initialized) {
			return;
		}


		// E.g. 145 particles with the default 50 and 240 gives 0.5 before the strength curve.
		float ratio = Mathf.InverseLerp(minParticleCount, maxParticleCount, rain.particleCount);

		float strength = strengthCurve.Evaluate(ratio);

		// The storm layers scroll at a tenth of real time.
		float dt = Time.deltaTime / 10f;


		// Calm wind weakens as strength grows while strong wind takes over.
		calmWind.windMain = (1f - strength) * minWindForce;

		strongWind.windMain = strength * maxWindForce;
		


		if (storm) {
			storm.Strength = strength;


			if (storm.canRender) {
				rainLayer.Update(dt, strength, storm.material);

				darkLayer.Update(dt, strength, storm.material);

				lightLayer.Update(dt, strength, storm.material);


				storm.Alpha = Mathf.Lerp(minAlpha, maxAlpha, strength);
			}


			rainMaterial.SetFloat(additiveStrengthHash, Mathf.Lerp(0.9f, 1.8f, strength));

            splashMaterial.SetFloat(additiveStrengthHash, Mathf.Lerp(0.8f, 1.25f, strength));
		}
		
		

		// The storm sound starts at the first positive strength with that as its volume, follows
		// it afterwards, and is stopped and dropped once strength is 0 again.
		if (strength > 0f) {
			if (!stormAudioObject) {
				stormAudioObject = stormAudio.Play(strength, 0f, 0f);
			} else {
				stormAudioObject.volume = strength;
			}
		} else if (stormAudioObject) {
			stormAudioObject.Stop();

			stormAudioObject = null;
		}



		if (Time.time >= nextSplashTime && canSplash) {
			// The interval runs from maxSplashTime at strength 0 to minSplashTime at 1.
			nextSplashTime = Time.time + Mathf.Lerp(maxSplashTime, minSplashTime, strength);


			float playerSplashRatio = Mathf.Lerp(1f, 4f, strength);

			// E.g. strength 0.5 and tileRatio 0.6 give 16.5 times 0.6 = 9.9, rounded to 10 tile
			// splashes, and 9.5 times 0.6 = 5.7, rounded to 6 dynamic ones.
			float tileSplashRatio = Mathf.Lerp(8f, 25f, strength) * tileRatio;

			float dynamicSplashRatio = Mathf.Lerp(4f, 15f, strength) * tileRatio;


			SpawnTileSplashes(Mathf.RoundToInt(tileSplashRatio));

			SpawnPlayerSplashes(Mathf.RoundToInt(playerSplashRatio));

			SpawnDynamicSplashes(Mathf.RoundToInt(dynamicSplashRatio));
		}
	}

	private void RotateStormRain() {
		int particleCount = rain.GetParticles(rainParticles);

		if (particleCount >= 1) {
			ParticleSystem.Particle particle = rainParticles[0];


			// Builds a rotation whose up axis follows the first rain particle's velocity, passed
			// to the storm as a matrix.
			Quaternion rotation = Quaternion.LookRotation(Vector3.forward, particle.velocity);


			storm.Rotation = Matrix4x4.TRS(Vector3.zero, rotation, Vector3.one);
		}
	}

	private void SpawnPlayerSplashes(int count) {
		Vector3 headPosition = playerHead.TransformPoint(0f, 0.32f, 0.1f);

		Vector3 leftShoulder = playerChest.transform.TransformPoint(-0.32f, 0.3f, -0.12f);

		Vector3 rightShoulder = playerChest.transform.TransformPoint(0.32f, 0.3f, -0.12f);


		playerEmit.startSize = 0.2f;
		

		// Each pass emits two particles, one between the shoulders and one at the head.
		for (int i = 0; i < count; i++) {
			// insideUnitCircle gives x and y; moving y into z lays the offset flat in the
			// horizontal plane.
			Vector3 randomPosition = Random.insideUnitCircle * 0.1f;


			randomPosition.z = randomPosition.y;

			randomPosition.y = 0f;


			playerEmit.position = Vector3.Lerp(leftShoulder, rightShoulder, Random.value) + randomPosition;
			
			splash.Emit(playerEmit, 1);
			

			randomPosition = Random.insideUnitCircle * 0.2f;


			randomPosition.z = randomPosition.y;

			randomPosition.y = 0f;
			
			
			playerEmit.position = headPosition + randomPosition;

			splash.Emit(playerEmit, 1);
		}
	}

	private void SpawnTileSplashes(int count) {
		int planeCount = staticSplashPlanes.Length;


		if (planeCount > 0) {
			for (int i = 0; i < count; i++) {
				int index = Random.Range(0, planeCount);

				SplashPlane plane = staticSplashPlanes[index];

				// A disabled asset still uses up one of the count, so fewer splashes come out.
				if (!plane.asset.enabled) {
					continue;
				}


				splashEmit.position = plane.GetPoint(Random.value, Random.value);

				splash.Emit(splashEmit, 1);
			}
		}
	}

	private void SpawnDynamicSplashes(int count) {
		int planeCount = dynamicSplashPlanes.Length;


		if (planeCount > 0) {
			for (int i = 0; i < count; i++) {
				int index = Random.Range(0, planeCount);

				SplashPlane plane = dynamicSplashPlanes[index];

				if (!plane.asset.enabled) {
					continue;
				}


				Vector3 position = plane.GetTransformedPoint(Random.value, Random.value);

				// Points at or below -1 in world height are dropped.
				if (position.y > -1f) {
					splashEmit.position = position;

					splash.Emit(splashEmit, 1);
				}
			}
		}
	}
	

	[System.Serializable]
	public class StormLayer {

		public Vector2 minSpeed;

		public Vector2 maxSpeed;


		public float minAlpha;

		public float maxAlpha;

		

		[SerializeField] 
		private float scale = 1f;


		private Vector2 speed;

		private int scaleHash;

		private int speedHash;

		private int colorHash;



		public void Init(int layer, Material material) {
			speed = Vector2.zero;

			scaleHash = Shader.PropertyToID("_Scale" + layer);

			speedHash = Shader.PropertyToID("_Speed" + layer);

			colorHash = Shader.PropertyToID("_Color" + layer);


			material.SetFloat(scaleHash, scale);
		}

		public void Update(float dt, float strength, Material material) {
			Vector2 inSpeed = Vector3.Lerp(minSpeed, maxSpeed, strength);
			

			// Offsets wrap into 0..scale, e.g. with scale 1, 0.95 plus 0.1 becomes 0.05.
			speed.x = Mathf.Repeat(speed.x + (inSpeed.x * dt), scale);

			speed.y = Mathf.Repeat(speed.y + (inSpeed.y * dt), scale);
			


			// Only alpha is changed; the material's colour keeps its red, green and blue.
			Color color = material.GetColor(colorHash);

			color.a = Mathf.Lerp(minAlpha, maxAlpha, strength);


			material.SetColor(colorHash, color);

			material.SetVector(speedHash, speed);
		}
	}

	private struct SplashPlane {

		public readonly AssetSplashPlane asset;

		public readonly Vector3 min;

		public readonly Vector3 max;

		public readonly Vector3 delta;


		private Transform transform;

		


		/// <summary>
		/// delta is cached so GetPoint is a single multiply-add per axis.
		/// </summary>
		public SplashPlane(AssetSplashPlane asset, Vector3 min, Vector3 max) {
			this.asset = asset;

			this.min = min;

			this.max = max;

			delta = max - min;


			transform = asset.transform;
		}

		public Vector3 GetPoint(float tx, float tz) {
            float x = min.x + delta.x * tx;

            float z = min.z + delta.z * tz;


            // tx and tz in 0..1 span the rectangle in x and z; height is min.y lifted by 0.05, and
            // max.y is not used.
            return new Vector3(x, min.y + 0.05f, z);
		}

		public Vector3 GetTransformedPoint(float tx, float tz) {
			return transform.TransformPoint(GetPoint(tx, tz));
		}

	}

}
