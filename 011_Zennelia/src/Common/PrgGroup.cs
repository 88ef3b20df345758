using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Zennelia.Common
{
  /// <summary>  /// Eine Gruppe von Programmen.  /// </summary>
  public class PrgGroup
  {
    /// <summary>
    /// Programs returns this same list, not a copy, so callers can add or remove entries without
    /// going through AddProgram or RemoveProgram.
    /// </summary>
    private readonly List<BaseProgram> _programs = new List<BaseProgram>();

    public PrgGroup(int id, string name, Image icon, Color color)
    {
      this.Id = id;
      this.Name = name;
      this.Icon = icon;
      this.Color = color;

      // IsSticky, Order and ParentId are not set here and stay false and 0 until internal code
      // assigns them.
      this.IsZennelia = false;
      this.IsVisible = true;      
      this.ShowGroup = false;
    }

    /// <summary>  /// Liste der Programme innerhalb der Gruppe.  /// </summary>
    public IList<BaseProgram> Programs => _programs;

    /// <summary>  /// Gruppen-ID.  /// </summary>
    public int Id { get; }

    /// <summary>  /// Icon der Gruppe.  /// </summary>
    public Image Icon { get; }

    /// <summary>  /// Name der Gruppe.  /// </summary>
    public string Name { get; internal set; }

    /// <summary>  /// Ist das eine Zennelia-Gruppe?  /// </summary>
    public bool IsZennelia { get; internal set; }

    /// <summary>  /// Wird die Gruppe angezeigt?  /// </summary>
    public bool IsVisible { get; internal set; }

    /// <summary>  /// Bei True, d.h. nach dem schließen eines Programmes wird das FLStarter wieder geöffnet  /// </summary>
    public bool IsSticky { get; internal set; }

    /// <summary>  /// Gruppenfarbe  /// </summary>
    public Color Color { get; internal set; }

    /// <summary>  /// Anzeigereihenfolge.  /// </summary>
    public int Order { get; internal set; }

    /// <summary>  /// Zeigt auf die Gruppe die diese Gruppe enthält.  /// </summary>
    public int ParentId { get; internal set; }

    /// <summary>  /// True, wenn die Gruppe ein verfügbares (lizenziertes) Programm enthält.  /// </summary>
    public bool HasLicensedProgramms => _programs.Any(x => x.CanStart && x.IsLicensed);

    /// <summary>  /// True, wenn die Gruppe ein Programm enthält das auf diesem Rechner existiert.  /// </summary>
    public bool HasExistProgramms => _programs.Any(x => x.CanStart);

    /// <summary>
    /// Bei True, wird die Gruppe in der Programmleiste 
    /// und oberhalb dieser angezeigt.
    /// </summary>
    public bool ShowGroup { get; set; }

    /// <summary>  /// True, wenn die Liste der Programme einen Eintrag  /// mit diesem key enthält.  /// </summary>
    public bool ContainsProgramWithKey(int programKey)
    {
      return _programs.Any(x => x.Key == programKey);
    }

    /// <summary>  /// True, wenn die Liste der Programme einen Eintrag  /// mit diesem key enthält.  /// </summary>
    public bool ContainsProgram(BaseProgram program)
    {
      // A null program throws NullReferenceException when Key is read.
      return this.ContainsProgramWithKey(program.Key);
    }

    /// <summary>  /// Fügt das Programm hinter den bereits  /// vorhandenen Programmen ein.  /// </summary>
    public void AddProgram(BaseProgram program)
    {
      // Duplicates are not checked, so the same program or key can be added twice. Call
      // ContainsProgram first if that matters.
      _programs.Add(program);
    }

    /// <summary>
    /// Löscht das Programm aus dieser Gruppe.
    /// </summary>
    public void RemoveProgram(BaseProgram program)
    {
      if (this.ContainsProgramWithKey(program.Key))
      {
        // The guard matches by key, but List.Remove matches by Equals, so only the passed instance
        // (or an equal one) is removed. If the list holds another object with the same key,
        // nothing is removed. Only the first match goes.
        _programs.Remove(program);
      }
    }
  }
}
