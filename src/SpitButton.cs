/*
 * Skill button that CharactersController.CastRay answers with the Spit move.
 */
public class SpitButton : CharacterButtonBase
{
}
