#!/usr/bin/env python3
"""Makes <part>/src/Resource.Designer.cs from <part>/Resources with Debian's aapt.

Usage: python3 tools/make_resources.py <part-dir> <namespace>   e.g.  001_JalsaNor JalsaNor
aapt refuses upper-case file names, so it gets a lower-cased copy; the names in the output are the
code's own (file name as written, ids/strings as written in the XML). Manifest: <part>/Properties/
AndroidManifest.xml, or a minimal one when the part has none.
"""
import os, re, shutil, subprocess, sys, tempfile

FRAMEWORK = '/usr/share/android-framework-res/framework-res.apk'
CLASSES = {'anim': 'Animation', 'attr': 'Attribute', 'bool': 'Boolean', 'dimen': 'Dimension',
           'id': 'Id', 'integer': 'Integer', 'xml': 'Xml'}
KEYWORDS = set('abstract as base bool break byte case catch char checked class const continue decimal default '
               'delegate do double else enum event explicit extern false finally fixed float for foreach goto if '
               'implicit in int interface internal is lock long namespace new null object operator out override '
               'params private protected public readonly ref return sbyte sealed short sizeof stackalloc static '
               'string struct switch this throw true try typeof uint ulong unchecked unsafe ushort using virtual '
               'void volatile while'.split())

def main(part, namespace):
    part = part.rstrip('/')
    tmp = tempfile.mkdtemp()
    try:
        res, names = os.path.join(tmp, 'res'), {}
        for folder in sorted(os.listdir(os.path.join(part, 'Resources'))):
            kind = folder.split('-')[0].lower()
            os.makedirs(os.path.join(res, folder.lower()))
            for f in sorted(os.listdir(os.path.join(part, 'Resources', folder))):
                stem = f.split('.')[0]
                if names.setdefault((kind, stem.lower()), stem) != stem:
                    sys.exit('two files differ only in case: %s/%s' % (folder, f))
                shutil.copy(os.path.join(part, 'Resources', folder, f), os.path.join(res, folder.lower(), f.lower()))
        manifest = os.path.join(part, 'Properties', 'AndroidManifest.xml')
        if not os.path.exists(manifest):
            manifest = os.path.join(tmp, 'AndroidManifest.xml')
            with open(manifest, 'w') as f:
                f.write('<manifest xmlns:android="http://schemas.android.com/apk/res/android" package="%s.resources" />\n'
                        % namespace.lower())
        subprocess.run(['aapt', 'package', '-f', '-m', '-M', manifest, '-S', res, '-I', FRAMEWORK,
                        '-J', tmp, '--output-text-symbols', tmp], check=True)
        classes = {}
        for line in open(os.path.join(tmp, 'R.txt')):
            ctype, kind, name, value = line.strip().split(' ', 3)
            name = names.get((kind, name), name)
            name = '@' + name if name in KEYWORDS else name
            if ctype == 'int[]':
                field = 'public static int[] %s = new int[] %s;' % (name, value)
            else:
                field = 'public const int %s = %s;' % (name, value)
            classes.setdefault(CLASSES.get(kind, kind.capitalize()), []).append(field)
    finally:
        shutil.rmtree(tmp)
    out = ['// Made by tools/make_resources.py from aapt\'s R.txt; do not edit.', '#pragma warning disable 1591',
           '', 'namespace %s' % namespace, '{', '\tpublic partial class Resource', '\t{']
    for cls in sorted(classes):
        out += ['\t\tpublic partial class %s' % cls, '\t\t{'] + ['\t\t\t' + f for f in classes[cls]] + ['\t\t}']
    out += ['\t}', '}', '']
    with open(os.path.join(part, 'src', 'Resource.Designer.cs'), 'w') as f:
        f.write('\n'.join(out))

if __name__ == '__main__':
    main(*sys.argv[1:3])
