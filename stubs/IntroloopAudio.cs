// Stands in for the intro-and-loop sound plug-in's audio asset; SystemManager only holds two of them.
public class IntroloopAudio : UnityEngine.Object
{
}
