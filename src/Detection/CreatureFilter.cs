/*
 * Tests a creature name against the comma separated CreaturePatterns: each item trimmed, empty items
 * skipped, case-insensitive, '*' matching any run of characters, so '*' alone watches every
 * creature. The patterns are compiled again whenever the setting changes.
 */
using System.Linq;
using System.Text.RegularExpressions;
using CreatureStarAlert.Config;

namespace CreatureStarAlert.Detection;

/// <summary>
///     The name test of detection, following the CreaturePatterns setting.
/// </summary>
public sealed class CreatureFilter : ICreatureFilter
{
    private readonly ICreatureFilterConfig _config;
    private string _compiledFrom;
    private Regex[] _patterns;

    public CreatureFilter(ICreatureFilterConfig config) => _config = config;

    public bool IsWatched(string creatureName)
    {
        if (_compiledFrom != _config.CreaturePatterns)
        {
            _compiledFrom = _config.CreaturePatterns;
            _patterns = (_compiledFrom ?? "").Split(',')
                .Select(item => item.Trim())
                .Where(item => item.Length > 0)
                .Select(item => new Regex(
                    "^" + Regex.Escape(item).Replace(@"\*", ".*") + "$",
                    RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Singleline))
                .ToArray();
        }

        return _patterns.Any(pattern => pattern.IsMatch(creatureName ?? ""));
    }
}
