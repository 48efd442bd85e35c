/// <summary>
/// Spell that keeps its caster and definition but does nothing on activation or level
/// recalculation.
/// </summary>
public class StubSpell : ASpell
{
	public StubSpell(ISpellCaster caster, SpellDefinition definition) : base(caster, definition)
	{
	}
	
	protected override void ActivateSpell(ISpellTarget target, double initialElapsedTime)
	{
	}
	
	public override void RecalculateLevelMultipliers()
	{
	}
}
