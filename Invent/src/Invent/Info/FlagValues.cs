/*
 * Groups one collection keyed by error codes and one keyed by flag codes, so Clear resets both
 * together.
 */
using Invent.ErrorCodes;
using Invent.Protocol;


namespace Invent.Info
{
    public class FlagValues
    {
        public readonly FlagCollection<EErrorCode> Errors = new FlagCollection<EErrorCode>();
        public readonly FlagCollection<EFlagCode> Flags = new FlagCollection<EFlagCode>();

		public void Clear()
		{
			Errors.Clear();
			Flags.Clear();
		}
    }
}
