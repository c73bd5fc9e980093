/*
 * Checks the scene stack on a café started past the tutorial: a pushed announcements scene becomes
 * the café's child and blocks the menu, back pops it, a replace gives a new instance under the
 * same parent, and an exit returns to the café.
 */
using Xunit;

/// <summary>The scene stack's rules, through the game's own scenes on a running café.</summary>
public class SceneStackTests
{
	[Fact]
	public void PushPausesTheCafeBackExitsAndUnpausesIt()
	{
		using (GameRun run = GameRun.PastTutorial())
		{
			SceneManager.Instance.SetCurrentSceneChild<AnnouncementsScene>();
			Assert.Same(GameScene.Instance, SceneManager.Instance.CurrentScene.Parent);
			run.Do("tap menu button", "frames 15");
			// While the child is on top, the menu tap opens nothing, so no shop button shows.
			Assert.DoesNotContain("shop button", run.Screen());

			run.Do("back");
			Assert.Same(GameScene.Instance, SceneManager.Instance.CurrentScene);
			run.Do("tap menu button", "frames 15");
			Assert.Contains("shop button", run.Screen());
		}
	}

	[Fact]
	public void ReplaceSwapsTheTopSceneUnderTheSameParent()
	{
		using (GameRun run = GameRun.PastTutorial())
		{
			SceneManager.Instance.SetCurrentSceneChild<AnnouncementsScene>();
			Scene first = SceneManager.Instance.CurrentScene;
			SceneManager.Instance.ReplaceCurrentScene<AnnouncementsScene>();
			Assert.NotSame(first, SceneManager.Instance.CurrentScene);
			Assert.Same(GameScene.Instance, SceneManager.Instance.CurrentScene.Parent);
			SceneManager.Instance.ExitCurrentScene();
			Assert.Same(GameScene.Instance, SceneManager.Instance.CurrentScene);
		}
	}
}
