/*
 * Checks opening-room scripts that react to time, taps, visibility and story points: CarOnStreet
 * with CarController, CinemaBarUIManage, TouchEffects, PlayAnimWhenVisible and
 * PlayAudioOnStoryPoints. Prefabs are registered with Host in the register callback so that
 * spawners can instantiate them. The objects under test are added in the build callback before the
 * room loads. Tests then advance time with Host.Run or Host.Step, or tap screen points from
 * OpeningRoom.ScreenPoint, and assert on the state of the components.
 */
using UnityEngine;
using UnityEngine.Playables;
using Xunit;
using static OpeningRoom;

/// J24 street cars, J25 cinema bars, J26 touch effects, J27 play when visible, J28 story point sounds, on the opening room.
public class SceneScriptTests
{
    /// <summary>
    /// Looked up on every use, so once the first car is destroyed it returns the next car spawned.
    /// </summary>
    static CarController Car => Object.FindObjectOfType<CarController>();

    [Fact]
    public void J24_CarsDriveToTheEndStopForACharacterInFrontAndComeAgain()
    {
        // Captured by the lambdas, so the test can reach the prefab while the scene is built and
        // move the walker after the room has loaded.
        GameObject carPrefab = null, walker = null;
        World.Room(register: () =>
        {
            carPrefab = Obj("Vcl020_Car");
            carPrefab.AddComponent<CarController>().DistanceLimit = 15;
            carPrefab.GetComponent<CarController>().CarSprite = Obj("CarSprite", carPrefab);
            Host.RegisterPrefab("Vcl020_Car", carPrefab);
        }, build: () =>
        {
            // The pedestrian stands at x 0, on the line the car drives along z. The bystander
            // stands at x 10, off it. Both carry the Character tag.
            walker = Obj("Pedestrian", null, 0, 0, 0, "Character");
            Obj("Bystander", null, 10, 0, 0, "Character");
            CarOnStreet street = Obj("CarOnStreet").AddComponent<CarOnStreet>();
            street.CarPrefab = carPrefab;
            street.RespawnPoint = Obj("RespawnPoint", null, 0, 0, 20);
            street.EndPoint = Obj("EndPoint", null, 0, 0, -20);
        });
        CarController car = Car;
        Assert.Equal("Vcl020_Car(Clone)", car.name);
        Assert.Equal("Right", car.Side);
        // After the room's first second the car is already at z 17, short of RespawnPoint's 20, on
        // its way towards EndPoint at -20.
        Assert.Equal(17, car.transform.position.z, 1);

        Host.Run(12);
        float stoppedAt = car.transform.position.z;
        Assert.InRange(stoppedAt, 1, 8); // one slow-down from 15 m, however many characters stand off the road
        Assert.True(car.CurSpeed < 0.01f);

        // Moving the pedestrian off the line frees the road. Two seconds later the car has not
        // moved yet, and within twelve more it has left and a new car has spawned.
        walker.transform.position = new Vector3(10, 0, 0);
        Host.Run(2);
        Assert.Equal(stoppedAt, car.transform.position.z);
        Host.Run(12);
        // car == null uses Unity's overloaded equality, which is true once the object is
        // destroyed; a plain reference null check would not see that.
        Assert.True(car == null);
        Assert.NotNull(Car);
        Assert.InRange(Car.transform.position.z, 0, 20);
    }

    [Fact]
    public void J25_TheCinemaBarsShowWhileAnAutoPathRuns()
    {
        Animator bars = null;
        // At story point 10 the room's entry walk runs as an auto path, so the bars show at load
        // and are gone once that walk ends.
        World.Room(storyPoint: 10, build: () =>
        {
            bars = Obj("CinemaBars").AddComponent<Animator>();
            bars.gameObject.AddComponent<CinemaBarUIManage>();
        });
        Assert.True(bars.GetBool("IsCinema"));
        Host.Run(10);
        Assert.False(bars.GetBool("IsCinema"));
    }

    static TouchEffects Effects()
    {
        TouchEffects effects = Obj("TouchEffects").AddComponent<TouchEffects>();
        // ScreenTarget and the ring prefab carry RectTransforms, like UI objects; the sparkle is a
        // plain world object.
        effects.ScreenTarget = new GameObject("ScreenTarget", typeof(RectTransform)).transform;
        effects.TouchEffectPrefabs = Host.RegisterPrefab("Ring", new GameObject("Ring", typeof(RectTransform)));
        effects.ItemEffectPrefabs = Host.RegisterPrefab("Sparkle", Obj("Sparkle"));
        return effects;
    }

    [Fact]
    public void J26_ATapShowsARingAndATapOnAnItemAnEffectAtTheItemEachRemovedAfterAWhile()
    {
        TouchEffects effects = null;
        World.Room(build: () => effects = Effects());
        Vector2 floor = ScreenPoint(new Vector3(0, 0, -3));
        Host.Tap(floor);
        Transform ring = effects.ScreenTarget.GetChild(0);
        Assert.Equal(floor.x, ring.position.x);
        // The ring is 1920 / 4.5 ≈ 426.7 wide, and it is removed within 0.7 s.
        Assert.Equal(1920 / 4.5f, ((RectTransform)ring).sizeDelta.x, 1);
        Host.Run(0.7f);
        Assert.Equal(0, effects.ScreenTarget.childCount);

        GameObject lamp = GameObject.Find("It020_RmFr_Lamp");
        Host.Tap(ScreenPoint(lamp.transform.position + new Vector3(0, 1, 0)));
        GameObject sparkle = GameObject.Find("Sparkle(Clone)");
        // The sparkle sits half a unit towards -x from the centre of the lamp collider's bounds,
        // and tapping the item adds no ring.
        Assert.Equal(lamp.GetComponent<Collider>().bounds.center + new Vector3(-0.5f, 0, 0), sparkle.transform.position);
        Assert.Equal(0, effects.ScreenTarget.childCount);
        Host.Tap(new Vector2(10, 1070)); // the ray hits nothing: the ring, not the item's effect again
        Assert.Equal(1, effects.ScreenTarget.childCount);
        // The sparkle outlives the ring: it is checked for removal only after 2.3 s.
        Host.Run(2.3f);
        Assert.Null(GameObject.Find("Sparkle(Clone)"));
    }

    [Fact]
    public void TouchEffectsKeepToTheirStoryPointsAndShowNoRingDuringAnAutoPath()
    {
        TouchEffects effects = null;
        World.Room(build: () =>
        {
            effects = Effects();
            // The room loads at story point 5, below StartStoryPoint 10, so a floor tap shows no
            // ring.
            effects.EnableWithStoryPoint = true;
            effects.StartStoryPoint = 10;
        });
        Host.Tap(ScreenPoint(new Vector3(0, 0, -3)));
        Assert.Equal(0, effects.ScreenTarget.childCount);

        effects.StartStoryPoint = 0;
        // With the story point now met, setting AutoPath alone keeps the ring from showing.
        Object.FindObjectOfType<Gesture_system>().AutoPath = true;
        Host.Tap(ScreenPoint(new Vector3(0, 0, -3)));
        Assert.Equal(0, effects.ScreenTarget.childCount);
    }

    [Fact]
    public void J27_TheAnimationTimelineAndSoundRunOnlyWhileTheObjectIsSeen()
    {
        Renderer renderer = null;
        Animator animator = null, lamp = null;
        PlayableDirector director = null, poster = null;
        AudioSource audio = null;
        World.Room(build: () =>
        {
            GameObject screen = Obj("TvScreen", null, 0, 1, -12);
            renderer = screen.AddComponent<MeshRenderer>();
            animator = screen.AddComponent<Animator>();
            director = screen.AddComponent<PlayableDirector>();
            audio = screen.AddComponent<AudioSource>();
            // A 100 s clip cannot end by itself within the test, so isPlaying only changes through
            // the component.
            audio.clip = new AudioClip { length = 100 };
            PlayAnimWhenVisible play = screen.AddComponent<PlayAnimWhenVisible>();
            play.UseTimeLine = play.UseAudioSource = true;
            play.DelayInSecs = 1.5f;
            play.ResetInSecs = 2.5f;
            GameObject posterObject = Obj("Poster", null, 1, 1, -12); // a timeline and no Animator
            posterObject.AddComponent<MeshRenderer>();
            poster = posterObject.AddComponent<PlayableDirector>();
            PlayAnimWhenVisible playPoster = posterObject.AddComponent<PlayAnimWhenVisible>();
            playPoster.UseTimeLine = true;
            playPoster.DelayInSecs = 1.5f;
            playPoster.ResetInSecs = 2.5f;
            GameObject lampObject = Obj("Lamp", null, 2, 1, -12); // an Animator and no timeline
            lampObject.AddComponent<MeshRenderer>();
            lamp = lampObject.AddComponent<Animator>();
            // The lamp keeps the default delay and uses neither timeline nor audio; it is checked
            // only for being disabled after the reset.
            lampObject.AddComponent<PlayAnimWhenVisible>().ResetInSecs = 2.5f;
        });
        // The screen at z -12 is out of view at load, so nothing runs yet.
        Assert.False(renderer.isVisible || animator.enabled || director.enabled || audio.isPlaying);

        // Walking towards -8 brings the screen into view; the loop steps frame by frame until it
        // is visible, capped at 20 s of game time.
        World.TapAt(new Vector3(0, 0, -8));
        while (!renderer.isVisible && Time.time < 20) Host.Step();
        // At 1.3 s after coming into view, inside the 1.5 s delay, nothing has started; at 1.7 s
        // the screen's animator, timeline and audio and the poster's timeline all run.
        Host.Run(1.3f);
        Assert.False(animator.enabled || audio.isPlaying);
        Host.Run(0.4f);
        Assert.True(animator.enabled && director.playing && audio.isPlaying && poster.playing);

        // Walking back to z 6 takes the screen out of view; stepping stops at the first invisible
        // frame, capped at 40 s.
        World.TapAt(new Vector3(0, 0, 6));
        while (renderer.isVisible && Time.time < 40) Host.Step();
        Assert.True(director.time > 0.5);
        Host.Step();
        // One frame after leaving view the audio has stopped, while the animator stays on until
        // the 2.5 s reset.
        Assert.False(audio.isPlaying);
        Assert.True(animator.enabled);
        // After 2.7 s every animator and director is disabled, and both timelines are back below
        // 0.1 s.
        Host.Run(2.7f);
        Assert.False(animator.enabled || director.enabled || poster.enabled || lamp.enabled);
        Assert.True(director.time < 0.1 && poster.time < 0.1);
    }

    [Fact]
    public void J28_AStoryPointChangePlaysTheRewardOrTheProgressSound()
    {
        AudioSource reward = null, progress = null;
        World.Room(build: () =>
        {
            GameObject sounds = Obj("StoryPointSounds");
            reward = sounds.AddComponent<AudioSource>();
            // The reward clip lasts 2 s and the progress clip 1 s; both are kept from playing on
            // load.
            reward.clip = new AudioClip { length = 2 };
            progress = Obj("Progress", sounds).AddComponent<AudioSource>();
            progress.clip = new AudioClip { length = 1 };
            reward.playOnAwake = progress.playOnAwake = false;
            PlayAudioOnStoryPoints play = sounds.AddComponent<PlayAudioOnStoryPoints>();
            // Reaching 20 plays the reward sound, 30 plays nothing, and another change such as 31
            // plays the progress sound.
            play.RewardStoryPoints = new[] { 20 };
            play.ExcludeStoryPoints = new[] { 30 };
        });
        StatQuo statQuo = World.StatQuo;
        Assert.False(reward.isPlaying || progress.isPlaying);

        statQuo.StoryPoint = 20;
        Host.Step();
        Assert.True(reward.isPlaying);
        Assert.False(progress.isPlaying);
        // Three seconds let the 2 s reward clip finish, so the next checks see only what the next
        // change starts.
        Host.Run(3);

        statQuo.StoryPoint = 30;
        Host.Step();
        Assert.False(reward.isPlaying || progress.isPlaying);

        statQuo.StoryPoint = 31;
        Host.Step();
        Assert.True(progress.isPlaying);
        Assert.False(reward.isPlaying);
    }
}
