using UnityEngine;

// Creates a Spell based on its string ID.  Use this whenever
// loading a Character for instance.
public static class SpellFactory
{
	private static readonly SpellDefinition DummySpellDefinition = new SpellDefinition();
	public static ISpell CreateFromDefinitionID(ISpellCaster caster, string id)
	{
		SpellDefinition definition = ManagerCollection.Get<CharacterManager>().SpellDatabase.GetDefinitionByStringId(id, true);
		return CreateFromDefinition(caster, definition);
	}

	/// <summary>
	/// A null definition yields a StubSpell. All stubs share the single DummySpellDefinition
	/// instance.
	/// </summary>
	public static ISpell CreateFromDefinition(ISpellCaster caster, SpellDefinition definition)
	{
        if (definition == null)
        {
            return new StubSpell(caster, DummySpellDefinition);
        }
        return new Spell(caster, definition);
	}
}
