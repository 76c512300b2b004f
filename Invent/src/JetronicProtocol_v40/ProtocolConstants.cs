/*
 * Holds protocol-wide numeric constants and DESC_ strings that list selectable option labels, each
 * single-quoted and separated by commas.
 */
namespace JetronicProtocol_v40
{
	class ProtocolConstants
	{
		public const int PROTOCOL_VERSION = 64;
		public const int ADAPT_MAP_ROW_COL_SIZE = 8;
		/// <summary>
		/// 8 × 8 = 64 cells, the same value as TABLES_BLOCK_SIZE.
		/// </summary>
		public const int ADAPT_MAP_SIZE = ADAPT_MAP_ROW_COL_SIZE * ADAPT_MAP_ROW_COL_SIZE;
		public const int TABLES_BLOCK_SIZE = 64;
		public const int PARAM_STRUCT_MAX_SIZE = 96;
		public const int LOCK_PASSWD_LEN = 16;

		/// <summary>
		/// Seven quoted labels built as one literal; the leading "" adds nothing. Some labels, such
		/// as the second, contain commas inside their quotes, so the list must be split on quote
		/// boundaries, not on commas alone.
		/// </summary>
		public const string DESC_TBasePreset = "" +
			"'Custom engine settings'," +
			"'Audi 5cyl KE-Jet (AAR,NF,NG,RT,PS)'," +
			"'Audi 5cyl K-Jet (KZ,KP)'," +
			"'Audi 5cyl Turbo (MC)'," +
			"'Audi 4cyl KE-Jet (8V/16V)'," +
			"'Mercedes 4cyl M102'," +
			"'Mercedes 6cyl M103'";

		public const string DESC_TInjPreset = "" +
			"'Custom injector settings'," +
			"'Siemens 20734'," +
			"'Bosch 107'," +
			"'Bosch 036'," +
			"'Bosch 017'," +
			"'Siemens ZMZ6354'," +
			"'Bosch 502'," +
			"'Bosch 038'";

		public const string DESC_TSyncMode = "" +
			"'RPM from DH no sync'," +
			"'RPM from DH sync by vane'," +
			"'RPM from DH sync from AN'," +
			"'RPM from AN sync from DH'," +
			"'RPM from AN no sync'";

		public const string DESC_TSelectClt = "" +
			"'Manual'," +
			"'Liscar'," +
			"'InventV1'," +
			"'Jetronic'," +
			"'Motronic'," +
			"'MC1 Turbo'";

		public const string DESC_TSelectIat = "" +
			"'Manual'," +
			"'Liscar VAZ'," +
			"'Invent VAZ'," +
			"'Invent'," +
			"'MC1 Turbo'";

		public const int ADAPT_CELL_ZERO = 15;
		public const int ADAPT_CELL_MAX_CORR = 14;
		public const int ADAPT_CELL_MAX_COUNT = 5;

		public const string DESC_TIdleExtCorrInput =
			"'Off'," +
			"'EXT'," +
			"'AC'," +
			"'AN'," +
			"'TPS'";

		public const int SLOW_PACKET_SIZE = 0;
	}

}
