/*
 * Checks V2 configuration sets and reports the first problem as a ValidationResult holding an
 * exception, rather than throwing it. Each array check rejects null, then rejects duplicate keys:
 * the whole value for signalization types and Id for the others, with every duplicated key listed
 * in the message. Result areas and Y axes must also be non-empty, and an axis may not have a
 * Maximum below its Minimum. Text areas are accepted as they are.
 */
using Cynerix.Core.Protocols.Rvp.Commands.V2.Model;
using System.Linq;

namespace Cynerix.Core.Protocols.Rvp.Validation.V2
{
    internal class DataValidator : IDataValidator
    {
        public ValidationResult Validate(SignalizationType[] signalizationTypes)
        {
            if (signalizationTypes == null)
            {
                return ValidationResult.Error(new System.ArgumentNullException(nameof(signalizationTypes), "Set of available signalization types cannot be NULL."));
            }

            // Grouping is by the whole value, so [A, B, A, A] reports A once in the message.
            var dubletts = signalizationTypes
                .GroupBy(lc => lc)
                .Select(gr => new { SignalizationType = gr.Key, Amount = gr.Count() })
                .Where(vc => vc.Amount > 1)
                .Select(s => s.SignalizationType)
                .ToArray();

            if (dubletts.Any())
            {
                return ValidationResult.Error(new System.ArgumentException("Set of available signalization types contains duplicates. (" + string.Join(", ", dubletts) + ")"));
            }

            return ValidationResult.Ok();
        }

        public ValidationResult Validate(ResultArea[] areas)
        {
            if (areas == null)
            {
                return ValidationResult.Error(new System.ArgumentNullException(nameof(areas), "Set of display result areas cannot be NULL."));
            }

            // Unlike signalization types and channels, an empty set of result areas is an error.
            if (!areas.Any())
            {
                return ValidationResult.Error(new System.ArgumentException("Set of display result areas cannot be empty.", nameof(areas)));
            }

            var dubletts = areas
                .GroupBy(lc => lc.Id)
                .Select(gr => new { DisplayId = gr.Key, Amount = gr.Count() })
                .Where(vc => vc.Amount > 1)
                .Select(s => s.DisplayId)
                .ToArray();

            if (dubletts.Any())
            {
                return ValidationResult.Error(new System.ArgumentException("Set of display result areas contains duplicate area id's. (" + string.Join(", ", dubletts) + ")"));
            }

            return ValidationResult.Ok();
        }

        public ValidationResult Validate(TextArea[] areas)
        {
            return ValidationResult.Ok();
        }

        public ValidationResult Validate(ChannelConfiguration[] channels)
        {
            if (channels == null)
            {
                return ValidationResult.Error(new System.ArgumentNullException(nameof(channels), "Set of channel configurations cannot be NULL."));
            }

            // An empty channel set passes; only null and duplicate ids are rejected.
            var dubletts = channels
                .GroupBy(lc => lc.Id)
                .Select(gr => new { ChannelId = gr.Key, Amount = gr.Count() })
                .Where(vc => vc.Amount > 1)
                .Select(s => s.ChannelId)
                .ToArray();

            if (dubletts.Any())
            {
                return ValidationResult.Error(new System.ArgumentException("Set of channel configurations contains duplicate channel id's. (" + string.Join(", ", dubletts) + ")"));
            }

            return ValidationResult.Ok();
        }

        public ValidationResult Validate(XAxisConfiguration config)
        {
            if (config == null)
            {
                return ValidationResult.Error(new System.ArgumentNullException("config", "X axis cannot be NULL."));
            }

            // Equal minimum and maximum pass; only a maximum below the minimum fails.
            if (config.Maximum < config.Minimum)
            {
                return ValidationResult.Error(new System.ArgumentOutOfRangeException($"The X axis has flipped boundaries. (min={config.Minimum}, max={config.Maximum})"));
            }

            return ValidationResult.Ok();
        }

        public ValidationResult Validate(YAxisConfiguration[] configs)
        {
            if (configs == null)
            {
                return ValidationResult.Error(new System.ArgumentNullException(nameof(configs), "Set of Y axes cannot be NULL."));
            }

            // The emptiness check runs before the duplicate check, so an empty set reports
            // emptiness.
            if (!configs.Any())
            {
                return ValidationResult.Error(new System.ArgumentException("Set of Y axes cannot be empty.", nameof(configs)));
            }

            var dubletts = configs
                .GroupBy(lc => lc.Id)
                .Select(gr => new { ChannelId = gr.Key, Amount = gr.Count() })
                .Where(vc => vc.Amount > 1)
                .Select(s => s.ChannelId)
                .ToArray();

            if (dubletts.Any())
            {
                return ValidationResult.Error(new System.ArgumentException("Set of Y axes contains duplicate axis id's. (" + string.Join(", ", dubletts) + ")"));
            }

            // Boundaries are checked only once the ids are unique, and every flipped axis is
            // listed, for example "axisID=2, min=5, max=1".
            var invalidBoundaries = configs
                .Where(config => config.Maximum < config.Minimum)
                .Select(s => $"axisID={s.Id}, min={s.Minimum}, max={s.Maximum}")
                .ToArray();

            if (invalidBoundaries.Any())
            {
                return ValidationResult.Error(new System.ArgumentOutOfRangeException("Set of Y axes contains axes with flipped boundaries. (" + string.Join(", ", invalidBoundaries) + ")"));
            }

            return ValidationResult.Ok();
        }
    }
}
