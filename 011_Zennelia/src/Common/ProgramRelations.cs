/*
 * Collects, per program, a map of related program keys to a flag, then turns those maps into
 * fields on the program objects. Every AddRelation call must come before
 * ProcessProgramRelationships, which reads the stored maps in one pass. The pass inverts them: for
 * each related key it gathers the programs that listed it and the program that flagged it true,
 * then writes CompatibleProgs, AlternativeProgs and DefaultKey.
 */
using System.Collections.Generic;
using System.Linq;

namespace Zennelia.Common
{
    /// <summary>
    /// Internal helper class to register relations between 
    /// alternative programs and program overrides. The function
    /// ProcessProgramRelationships processes the relationships.
    /// </summary>
    internal class ProgramRelations
    {
        private readonly Dictionary<int, Dictionary<int, bool>> _programRelations = new Dictionary<int, Dictionary<int, bool>>();
        /// <summary>
        /// A relation value equal to this (true) marks the registering program as the default
        /// override for that key.
        /// </summary>
        private static bool IsOverrideDefaultProgram => true;

        public void AddRelation(BaseProgram program, Dictionary<int, bool> compatibleProgramKeys)
        {
            // A second call for the same key replaces the earlier map; the caller's dictionary is
            // kept by reference.
            _programRelations[program.Key] = compatibleProgramKeys;
        }

        public void ProcessProgramRelationships(Dictionary<int, BaseProgram> programs)
        {
            var overrideDefaultPrograms = new Dictionary<int, int>();
            var alternativePrograms = new Dictionary<int, List<int>>();

            foreach (var program in programs.Values)
            {
                LoadAlternativeProgramsAndProgramOverrides(program, alternativePrograms, overrideDefaultPrograms);
            }

            AssignCompatiblePrograms(programs);
            AssignAlternativePrograms(programs, alternativePrograms);
            SetDefaultKeyToPrograms(programs, overrideDefaultPrograms);
        }

        private void LoadAlternativeProgramsAndProgramOverrides(BaseProgram program, Dictionary<int, List<int>> alternativePrograms, Dictionary<int, int> overrideDefaultPrograms)
        {
            if (!_programRelations.ContainsKey(program.Key)) { return; }
            
            var programRelations = _programRelations[program.Key];
            foreach (var relation in programRelations)
            {
                int compatibleKey = relation.Key;
                if (relation.Value == IsOverrideDefaultProgram)
                {
                    //  Parent is override default program for compatibleKey
                    overrideDefaultPrograms[compatibleKey] = program.Key;
                }

                if (!alternativePrograms.ContainsKey(compatibleKey))
                {
                    alternativePrograms.Add(compatibleKey, new List<int>());
                }
                // The same example gives alternativePrograms[20] = [10] and [30] = [10], whatever
                // the flag.
                alternativePrograms[compatibleKey].Add(program.Key);
            }
        }

        private void AssignCompatiblePrograms(Dictionary<int, BaseProgram> programs)
        {
            foreach (var kvp in programs)
            {
                var program = kvp.Value;
                if (!_programRelations.ContainsKey(program.Key))
                {
                    continue;
                }
                // Compatible programs are the keys this program registered itself; programs with
                // no registration keep their current value.
                program.CompatibleProgs = _programRelations[program.Key].Keys.ToArray();
            }
        }

        private void AssignAlternativePrograms(Dictionary<int, BaseProgram> programs, Dictionary<int, List<int>> alternativeProgramKeys)
        {
            foreach (var kvp in alternativeProgramKeys)
            {
                // Related keys with no matching program are skipped.
                if (!programs.ContainsKey(kvp.Key))
                {
                    continue;
                }
                var program = programs[kvp.Key];
                program.AlternativeProgs = kvp.Value.ToArray();
            }
        }

        private void SetDefaultKeyToPrograms(Dictionary<int, BaseProgram> programs, Dictionary<int, int> overrideDefaultPrograms)
        {
            foreach (var kvp in overrideDefaultPrograms)
            {
                if (!programs.ContainsKey(kvp.Key))
                {
                    continue;
                }
                // DefaultKey is written only for keys some program flagged true.
                programs[kvp.Key].DefaultKey = kvp.Value;
            }
        }

    }
}
