# Sourced by test.sh and start.sh: brings up what the ESIR needs on this machine that Windows
# would have. CUPS with cups-pdf queues (receipts land as PDFs in $HOME/PDF), a display (Xvfb when
# there is none), the Windows "Run" registry key under Mono, and MONO_IOMAP for "\\data\\" paths.
export MONO_IOMAP=all
ESIR_STARTED_PIDS=""

if ! lpstat -r 2>/dev/null | grep -q "scheduler is running"; then
    cupsd
    for i in $(seq 1 50); do lpstat -r 2>/dev/null | grep -q "scheduler is running" && break; sleep 0.2; done
fi
for queue in PDF Receipts; do
    lpstat -p "$queue" >/dev/null 2>&1 || lpadmin -p "$queue" -v cups-pdf:/ -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd -E
done
lpstat -d 2>/dev/null | grep -q "PDF" || lpadmin -d PDF

if [ -z "$DISPLAY" ]; then
    for n in $(seq 90 120); do [ -e "/tmp/.X11-unix/X$n" ] || break; done
    Xvfb ":$n" -screen 0 1280x1024x24 >/dev/null 2>&1 &
    ESIR_STARTED_PIDS="$ESIR_STARTED_PIDS $!"
    export DISPLAY=":$n"
    for i in $(seq 1 50); do [ -e "/tmp/.X11-unix/X$n" ] && break; sleep 0.1; done
fi

mkdir -p "$HOME/.mono/registry/CurrentUser/software/microsoft/windows/currentversion/run"
