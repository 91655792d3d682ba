#!/usr/bin/env bash
# Unpacks Tesseract's English and orientation language files (with the legacy engine's data, which
# OcrPage asks for) from npm into the git-ignored folder tessdata/. The phone stand-in's
# TESSDATA_URL points there, so OcrPage's TesseractDownloadLangFile fetches them from it.
set -euo pipefail
cd "$(dirname "$0")/.."
mkdir -p tessdata
for lang in eng osd; do
    [ -f "tessdata/$lang.traineddata" ] && continue
    package=$(cd tessdata && npm pack --silent "@tesseract.js-data/$lang@1.0.0")
    tar -xzOf "tessdata/$package" "package/4.0.0/$lang.traineddata.gz" | gunzip > "tessdata/$lang.traineddata"
    rm "tessdata/$package"
done
