/*
 * Checks before auto grid tiling output whether any numbered target file already exists, and asks
 * the user through one reused confirmation dialog whether to overwrite. Each path format is
 * expanded with tile numbers 1 through outputFileCount, and the first answer that ends the check
 * decides the result.
 */
using System.Collections.Generic;
using System.IO;

namespace eTiling.AutoGridTiling
{
    /// <summary>
    /// オートグリッドタイリングに出力するファイルの存在チェック
    /// </summary>
    class AutoGridTilingSaveAsChecker
    {
        /// <summary>
        /// 指定したファイル形式で重複するファイルが存在するかチェックし、
        /// 存在する場合は、ユーザーの指示によりファイルを上書きするか判断する。
        /// ユーザーがキャンセルした場合はfalseを返す。
        /// </summary>
        /// <param name="outputFileCount">出力するタイルの数</param>
        /// <param name="filePathFormats">出力先path</param>
        /// <returns>pathにて指定したファイルが1つでも重複した場合にユーザーがキャンセルした場合はfalse</returns>
        public bool Check(int outputFileCount, params string[] filePathFormats)
        {
            var validFilePathFormats = new List<string>();
            foreach (var filePathForamt in filePathFormats)
            {
                // Null or empty formats are dropped and never expanded.
                if (!string.IsNullOrEmpty(filePathForamt))
                {
                    validFilePathFormats.Add(filePathForamt);
                }
            }

            using (var confirmForm = new FormAutoGridTilingReplaceFileConfirm())
            {
                for (var i = 1; i <= outputFileCount; ++i)
                {
                    foreach (var pathFromat in validFilePathFormats)
                    {
                        // Placeholder {0} takes the tile number, e.g. tile_{0}.bmp with i = 3
                        // gives tile_3.bmp.
                        var path = string.Format(pathFromat, i);

                        if (File.Exists(path))
                        {
                            confirmForm.FileName = Path.GetFileName(path);
                            confirmForm.ShowDialog();

                            // YesAll accepts all remaining files without further checks and No
                            // cancels; any other result moves on to the next path.
                            switch (confirmForm.Result)
                            {
                                case FormAutoGridTilingReplaceFileConfirm.Results.YesAll:
                                    return true;
                                case FormAutoGridTilingReplaceFileConfirm.Results.No:
                                    return false;
                            }
                        }
                    }
                }
            }

            // Reached when no file exists, when every prompt moved on, or when outputFileCount is
            // zero or less.
            return true;
        }
    }
}
