#!/usr/bin/env python3
"""Makes Resource.designer.cs from the resource folders beside this script, the way Xamarin's build does.

aapt rejects capitals in file names, so it runs on a copy whose file names are lower-cased; the
R.java it writes is turned into C# with each file-based name spelled again as its file is named
(layout/About_Fragment.xml -> Resource.Layout.About_Fragment). Names from inside the XML (ids,
colours, styles, strings, attributes) keep their case through aapt.

usage: make_resource_designer.py RESOURCES_DIR MANIFEST OUTPUT_CS [NAMESPACE]
environment: AAPT (default aapt), ANDROID_FRAMEWORK_RES (default Debian's framework-res.apk)
"""
import os
import re
import shutil
import subprocess
import sys
import tempfile

CLASS_NAMES = {
    'anim': 'Animation', 'animator': 'Animator', 'array': 'Array', 'attr': 'Attribute',
    'bool': 'Boolean', 'color': 'Color', 'dimen': 'Dimension', 'drawable': 'Drawable',
    'font': 'Font', 'id': 'Id', 'integer': 'Integer', 'interpolator': 'Interpolator',
    'layout': 'Layout', 'menu': 'Menu', 'mipmap': 'Mipmap', 'plurals': 'Plurals', 'raw': 'Raw',
    'string': 'String', 'style': 'Style', 'styleable': 'Styleable', 'transition': 'Transition',
    'xml': 'Xml',
}


def copy_lower_cased(res_dir, copy_dir):
    """Copies every resource folder with lower-cased file names; returns {(type, lower): original}."""
    names = {}
    for folder in sorted(os.listdir(res_dir)):
        src = os.path.join(res_dir, folder)
        if not os.path.isdir(src) or folder.startswith(('.', '_')):
            continue
        kind = folder.split('-')[0]
        os.makedirs(os.path.join(copy_dir, folder))
        for file in sorted(f for f in os.listdir(src) if not f.startswith('.')):
            lower = file.lower()
            target = os.path.join(copy_dir, folder, lower)
            if os.path.exists(target):
                sys.exit('make_resource_designer: %s/%s differs from another file only by case' % (folder, file))
            shutil.copyfile(os.path.join(src, file), target)
            if kind != 'values':
                stem = file.split('.')[0]
                original = names.setdefault((kind, stem.lower()), stem)
                if original != stem:
                    sys.exit('make_resource_designer: %s is spelled %s elsewhere' % (stem, original))
    return names


def parse_r_java(text):
    """Returns [(type, [(name, value text)])] in R.java's order."""
    classes = []
    for match in re.finditer(r'public static final class (\w+)\s*\{(.*?)\n\s*\}(?!;)', text, re.S):
        fields = re.findall(r'public static final int(\[\])?\s+(\w+)\s*=\s*([^;]+);', match.group(2))
        classes.append((match.group(1), [(name, (array, value.strip())) for array, name, value in fields]))
    return classes


def to_csharp(classes, names, namespace):
    lines = [
        '// Made by Resources/make_resource_designer.py from aapt\'s R.java; not to be edited or committed.',
        '[assembly: global::Android.Runtime.ResourceDesignerAttribute("%s.Resource", IsApplication=true)]' % namespace,
        '',
        'namespace %s' % namespace,
        '{',
        '\tpublic partial class Resource',
        '\t{',
    ]
    for kind, fields in classes:
        lines.append('\t\tpublic partial class %s' % CLASS_NAMES.get(kind, kind[:1].upper() + kind[1:]))
        lines.append('\t\t{')
        for name, (array, value) in fields:
            name = names.get((kind, name), name)
            if array:
                items = ', '.join(v.strip() for v in value.strip('{} \n').split(',') if v.strip())
                lines.append('\t\t\tpublic static int[] %s = new int[] { %s };' % (name, items))
            else:
                lines.append('\t\t\tpublic const int %s = %s;' % (name, value))
        lines.append('\t\t}')
    lines += ['\t}', '}', '']
    return '\n'.join(lines)


def main(argv):
    if len(argv) not in (4, 5):
        sys.exit(__doc__)
    res_dir, manifest, output = argv[1:4]
    namespace = argv[4] if len(argv) == 5 else 'BusArrivals'
    aapt = os.environ.get('AAPT', 'aapt')
    framework = os.environ.get('ANDROID_FRAMEWORK_RES', '/usr/share/android-framework-res/framework-res.apk')
    work = tempfile.mkdtemp(prefix='resources-')
    try:
        copy_dir = os.path.join(work, 'res')
        gen_dir = os.path.join(work, 'gen')
        os.makedirs(gen_dir)
        names = copy_lower_cased(res_dir, copy_dir)
        run = subprocess.run([aapt, 'package', '-f', '-m', '-M', manifest, '-S', copy_dir, '-I', framework,
                              '-J', gen_dir], stdout=subprocess.PIPE, stderr=subprocess.STDOUT, universal_newlines=True)
        if run.returncode != 0:
            sys.exit('make_resource_designer: aapt failed (on lower-cased copies):\n' + run.stdout.replace(copy_dir, res_dir))
        r_java = [os.path.join(d, f) for d, _, files in os.walk(gen_dir) for f in files if f == 'R.java']
        with open(r_java[0], encoding='utf-8') as f:
            code = to_csharp(parse_r_java(f.read()), names, namespace)
    finally:
        shutil.rmtree(work, ignore_errors=True)
    if os.path.dirname(output):
        os.makedirs(os.path.dirname(output), exist_ok=True)
    with open(output, 'w', encoding='utf-8') as f:
        f.write(code)


if __name__ == '__main__':
    main(sys.argv)
