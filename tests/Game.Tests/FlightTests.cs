using System;
using System.Collections.Generic;
using Framework;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class FlightTests
	{
		static LevelScene Fly(Action<GameObject> airplane = null)
		{
			MissionTests.FirstMission();
			if (airplane != null)
			{
				airplane(LevelScene.RegisterAirplane(App.User.SelectedAirplane));
			}
			return MissionTests.Play(App.User.Regions[0][1], MissionTests.Gate, scene =>
			{
				LevelScene.Set(scene.Hud, "_activatedButton", new Texture2D(1, 1) { name = "On" });
				LevelScene.Set(scene.Hud, "_deactivatedButton", new Texture2D(1, 1) { name = "Off" });
				Hud<GameObject>(scene, "_powerUpButton").AddComponent<UITexture>();
			});
		}

		static T Hud<T>(LevelScene scene, string field)
		{
			return (T)LevelScene.Get(scene.Hud, field);
		}

		[Fact]
		public void TheThrottleAndTheTiltFlyTheAirplaneAndTheHudFollowsIt()
		{
			LevelScene scene = Fly();
			Airplane airplane = scene.Airplane;
			Input.acceleration = new Vector3(-1f, 0f, 0f);
			EngineHost.RunSeconds(1f);
			scene.PauseScreen.Calibrate();

			scene.Hud.ToggleBrakes();
			Assert.True(airplane.BrakesEnabled);
			Hud<UIProgressBar>(scene, "_throttleBar").value = 1f;
			scene.Hud.ThrottleChanged();
			Assert.False(airplane.BrakesEnabled);
			EngineHost.RunSeconds(12f);
			float speed = airplane.Aircraft.GetAirspeedKnots();
			Assert.True(speed > 60f, "airspeed " + speed);
			Assert.Equal(string.Format("{0:0000}", Mathf.FloorToInt(speed)), Hud<UILabel>(scene, "_speed").text);

			Input.acceleration = new Vector3(-1f, 0f, -0.2f);
			EngineHost.RunSeconds(6f);
			float altitude = airplane.GetRelativeAltitude();
			Assert.True(altitude > 20f, "altitude " + altitude);
			Assert.Equal(Airplane.State.Flying, airplane.GetCurrentState());
			AltitudeUIController altimeter = Hud<AltitudeUIController>(scene, "_altitudeUIController");
			string shown = ((UILabel)LevelScene.Get(altimeter, "_altitudeLabel")).text;
			Assert.InRange(int.Parse(shown.Replace("ft", "")) / (2 * Conversions.MetersToFeet), altitude - 2f, altitude + 1f);

			scene.Hud.ToggleLandingGear();
			EngineHost.Frame();
			Assert.False(airplane.LandingGearEnabled);
			Assert.False(airplane.GetComponent<LandingGear>().IsDown);

			float heading = airplane.Aircraft.GetHeadingDegrees();
			Input.acceleration = new Vector3(-1f, -0.2f, 0f);
			EngineHost.RunSeconds(4f);
			float turned = Mathf.DeltaAngle(heading, airplane.Aircraft.GetHeadingDegrees());
			Assert.True(turned > 20f, "turned " + turned);
			Transform radar = (Transform)LevelScene.Get(Hud<RadarUIController>(scene, "_radarUIController"), "_radarAnchor");
			Assert.True(Mathf.DeltaAngle(heading, radar.eulerAngles.z) > 10f, "radar " + radar.eulerAngles.z);
		}
	
		static T AddPowerup<T>(GameObject airplane) where T : Powerup
		{
			GameObject go = new GameObject(typeof(T).Name);
			go.transform.parent = airplane.transform;
			new GameObject("Particles").AddComponent<ParticleSystem>().transform.parent = go.transform;
			T powerup = go.AddComponent<T>();
			LevelScene.Set(airplane.GetComponent<Airplane>(), "_powerUp", powerup);
			return powerup;
		}

		static void Climb(Airplane airplane, float height = 100f)
		{
			airplane.rigidbody.isKinematic = true;
			airplane.transform.position = new Vector3(0f, height, 0f);
			EngineHost.RunSeconds(3.5f);
		}

		[Fact]
		public void TheUnlockedPowerupIsToggledFromTheHudInFlight()
		{
			LevelScene scene = Fly(prefab =>
			{
				AddPowerup<SmokePowerup>(prefab);
				((LotteryRewardData)Resources.Load("LotterySmoke")).Award();
			});
			GameObject button = Hud<GameObject>(scene, "_powerUpButton");
			Assert.True(button.activeSelf);
			Assert.Equal("SmokeActive", button.GetComponent<UITexture>().mainTexture.name);
			GameObject smoke = scene.Airplane.transform.Find("SmokePowerup").gameObject;
			scene.Hud.PowerUpButtonPressed();
			Assert.False(smoke.activeSelf);

			Climb(scene.Airplane);
			Assert.Equal(Airplane.State.Flying, scene.Airplane.GetCurrentState());
			scene.Hud.PowerUpButtonPressed();
			Assert.True(smoke.activeSelf);
			Assert.True(smoke.GetComponentInChildren<ParticleSystem>().enableEmission);
			scene.Hud.PowerUpButtonPressed();
			Assert.False(smoke.GetComponentInChildren<ParticleSystem>().enableEmission);
			EngineHost.RunSeconds(1f);
			Assert.False(smoke.activeSelf);
			scene.Hud.PowerUpButtonPressed();
			Assert.True(smoke.activeSelf);
		}
	}
}
