/*
 * Describes one document to print: a downloadable PDF plus an id, a file name, a paper kind and
 * two copy counts. Every value arrives through the constructor, and only Id and suggestedCopies
 * can be changed afterwards.
 */
using System;
using System.Drawing.Printing;


namespace RalnoBex
{
    public class AntragDruckDokument : AntragDokument
    {
        private long _suggestedCopies;
        private long _allCopies;

        public static readonly string ORIGINAL_ID = "original";
        public static readonly string COPY_ID = "kopie";

        private PaperKind _paperKind;
        private string _filename;

        private string id;
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        public AntragDruckDokument(string id, string filename, long fileSize, Uri download, string paperKind, long suggestedCopies, long allCopies) : base(fileSize, download)
        {
            this.id = id;
            _filename = filename;
            _suggestedCopies = suggestedCopies;
            _allCopies = allCopies;
            // Enum.Parse is case-sensitive and throws ArgumentException for a name that isn't a
            // PaperKind member, so a bad paper kind makes construction fail; a numeric string is
            // accepted as the underlying value.
            _paperKind = (PaperKind)Enum.Parse(typeof(PaperKind), paperKind);
        }

        /*
         * used: 
         * -suggested number of copies form document property
         * -which copy current print contains
         * -default printer dialog copy number
         */
        public long suggestedCopies
        {
            get
            {
                return _suggestedCopies;
            }
            set
            {
                // The setter isn't checked against allCopies, so this class keeps no bound between
                // the two counts.
                _suggestedCopies = value;
            }
        }

        /*
         * used: 
         * -calculate of maximum simple print jobs per job
         * -maximum of copies given with document property
         */
        public long allCopies
        {
            get
            {
                return _allCopies;
            }
        }

        public PaperKind PaperKind
        {
            get
            {
                return _paperKind;
            }
        }

        public string filename
        {
            get
            {
                return _filename;
            }
        }
    }
}
