/*
 * Interface for story scripts that report whether their character is currently acting out a story.
 */
namespace Interfaces
{
    public interface ICharacterStory
    {
        bool isCharacterOnStory();
    }
}
