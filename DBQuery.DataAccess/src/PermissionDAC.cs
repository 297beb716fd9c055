/*
 * Reads a document type's permission word and flag word from DBCSArchiveLib and spreads them over
 * the named entries of a Permissions collection. Names and Bits are parallel arrays: Names[i]
 * names an entry and Bits[i] is the bit tested for it.
 */
using DBQuery.BusinessEntity;
using DBQuery.Common;
using V1Common;

namespace DBQuery.DataAccess
{
    /// <summary>
    /// The logged-on user's permissions on a document type.
    /// </summary>
    public class PermissionDAC
    {
        /// <summary>
        /// Order matters: the first 14 names are user permissions tested against the rights word,
        /// and the last three are type flags tested against the flags word. The cut-off of 14 in
        /// GetPermissions depends on this order, so Bits must keep the same index for each name.
        /// </summary>
        private static readonly string[] Names =
        {
            ConstantData.PER_VIEW_DOCUMENT, ConstantData.PER_ADD_DOCUMENT_ENTRY, ConstantData.PER_FILL_BLANK_TAGS,
            ConstantData.PER_MODIFY_ENTRY, ConstantData.PER_DELETE_ENTRY, ConstantData.PER_TEMP_ANNOTATE,
            ConstantData.PER_ANNOTATE_GROUP1, ConstantData.PER_ANNOTATE_GROUP2, ConstantData.PER_ANNOTATE_GROUP3,
            ConstantData.PER_BURN_ANNOTATION, ConstantData.PER_MODIFY_ANNOTATION, ConstantData.PER_DELETE_ANNOTATION,
            ConstantData.PER_EXPORT_IMAGE_DATA, ConstantData.PER_EXPORT_TAG_DATA,
            ConstantData.DOC_TYPE_SYSTEM, ConstantData.DOC_TYPE_HIDDEN, ConstantData.DOC_TYPE_VERIFY_WITH_DEF
        };

        private static readonly int[] Bits =
        {
            ConstantData.DP_VIEW_DOCUMENT, ConstantData.DP_ADD_DOCUMENT_ENTRY, ConstantData.DP_FILL_BLANK_TAGS,
            ConstantData.DP_MODIFY_ENTRY, ConstantData.DP_DELETE_ENTRY, ConstantData.DP_TEMP_ANNOTATE,
            ConstantData.DP_ANNOTATE_GROUP_1, ConstantData.DP_ANNOTATE_GROUP_2, ConstantData.DP_ANNOTATE_GROUP_3,
            ConstantData.DP_BURN_ANNOTATION, ConstantData.DP_MODIFY_ANNOTATION, ConstantData.DP_DELETE_ANNOTATION,
            ConstantData.DP_EXPORT_IMAGE_DATA, ConstantData.DP_EXPORT_TAG_DATA,
            ConstantData.DF_SYSTEM, ConstantData.DF_HIDDEN, ConstantData.DF_VERIFY_WITH_DEF
        };

        /// <summary>
        /// One entry per PermissionType name: the user's DP_* bits and the type's DF_* flags.
        /// </summary>
        public Permissions GetPermissions(int server, int position)
        {
            Permissions permissions = new Permissions();
            int hDocumentType = DBCSArchiveLib.GetDocumentType(server, position);
            int rights = DBCSArchiveLib.GetDocumentTypePermissions(hDocumentType);
            int flags = DBCSArchiveLib.GetDocumentTypeFlags(hDocumentType);
            // The handle can be released before the loop because both words are already held in
            // locals.
            DBCSArchiveLib.ReleaseDocumentTypeHandle(hDocumentType);
            for (int i = 0; i < Names.Length; i++)
            {
                // A name the collection has no entry for yields null here and is skipped.
                Permission permission = permissions[Names[i]];
                // Example: i = 0 tests rights & DP_VIEW_DOCUMENT, and i = 14 tests flags &
                // DF_SYSTEM; any set bit makes Value true.
                if (permission != null)
                    permission.Value = ((i < 14 ? rights : flags) & Bits[i]) != 0;
            }
            return permissions;
        }
    }
}
